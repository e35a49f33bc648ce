using UnityEngine;

/// <summary>
/// Drifts its cloud sideways while enabled, wrapping around every width pixels.
/// </summary>
public class Slide : MonoBehaviour {
	
	public float speed = 10f;
	public float width = 640f;
	
	void Update () {
		Vector3 p = transform.localPosition;
		p.x += speed * Time.deltaTime;
		if (p.x > width * 0.5f)
			p.x -= width;
		transform.localPosition = p;
	}
}
