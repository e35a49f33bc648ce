using UnityEngine;

/// <summary>
/// Follows one press of the mouse that begins on a collider, seen through the main camera. Update
/// must be polled each frame.
/// </summary>
public class MouseTracker {
	
	public delegate void Handler(MouseTracker tracker, Vector2 position);
	
	Collider _collider;
	Handler _press;
	Handler _drag;
	Handler _release;
	bool _tracking = false;
	
	public MouseTracker(Collider collider, Handler press, Handler drag, Handler release) {
		_collider = collider;
		_press = press;
		_drag = drag;
		_release = release;
	}
	
	public void Update() {
		Vector2 p = Input.mousePosition;
		if (Input.GetMouseButtonDown(0)) {
			RaycastHit hit;
			_tracking = _collider.Raycast(Camera.main.ScreenPointToRay(p), out hit, float.MaxValue);
			if (_tracking && _press != null)
				_press(this, p);
		}
		else if (_tracking && Input.GetMouseButton(0) && _drag != null) {
			_drag(this, p);
		}
		
		// The release ends the press wherever it happens.
		if (_tracking && Input.GetMouseButtonUp(0)) {
			_tracking = false;
			if (_release != null)
				_release(this, p);
		}
	}
}
