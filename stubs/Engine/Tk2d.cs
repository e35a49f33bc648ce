// Stand-in for 2D Toolkit (tk2d): the camera, anchors, sprites and the sprite animator, with the
// members the scripts call.
using UnityEngine;

/// A pixel-perfect camera: one world unit a pixel.
public class tk2dCamera : MonoBehaviour {
	/// The screen in world units, centred on the camera.
	public Rect ScreenExtents {
		get {
			var c = GetComponent<Camera>();
			return new Rect(-c.pixelWidth / 2f, -c.pixelHeight / 2f, c.pixelWidth, c.pixelHeight);
		}
	}
}

/// Places its object at the camera's centre plus the offset, each frame.
public class tk2dCameraAnchor : MonoBehaviour {
	public Camera AnchorCamera;
	public Vector2 AnchorOffsetPixels;

	void LateUpdate() {
		if (AnchorCamera == null) return;
		Vector3 c = AnchorCamera.transform.position;
		transform.position = new Vector3(c.x + AnchorOffsetPixels.x, c.y + AnchorOffsetPixels.y, transform.position.z);
	}
}

public class tk2dSprite : MonoBehaviour {
	public Color color = Color.white;
}

public class tk2dSpriteCollectionData : MonoBehaviour { }

/// Plays one clip of clipFrames frames at ClipFps, looping.
public class tk2dSpriteAnimator : MonoBehaviour {
	public float ClipFps = 10;
	public int clipFrames = 1;
	float clipTime;

	public int CurrentFrame { get { return (int)(clipTime * ClipFps) % clipFrames; } }

	public virtual void LateUpdate() {
		UpdateAnimation(Time.deltaTime);
	}

	public void UpdateAnimation(float deltaTime) {
		clipTime += deltaTime;
	}
}
