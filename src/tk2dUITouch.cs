/*
 * Read-only snapshot of one touch, filled either from separate values or from a Unity Touch.
 * Private setters fix every field after construction.
 */
using UnityEngine;

public struct tk2dUITouch {
	/// <summary>
	/// : this() zeroes the struct first, which lets the constructor assign through auto-property
	/// setters.
	/// </summary>
	public tk2dUITouch(TouchPhase _phase, int _fingerId, Vector2 _position, Vector2 _deltaPosition, float _deltaTime) : this()
	{
		phase = _phase;
		fingerId = _fingerId;
		position = _position;
		deltaPosition = _deltaPosition;
		deltaTime = _deltaTime;
	}
	
	public tk2dUITouch (Touch touch) : this()
	{
		this.phase = touch.phase;
		this.fingerId = touch.fingerId;
		this.position = touch.position;
		this.deltaPosition = touch.deltaPosition;
		this.deltaTime = touch.deltaTime;
	}
	
	public TouchPhase phase { get; private set; }
	public int fingerId { get; private set; }
	public Vector2 position { get; private set; }
	public Vector2 deltaPosition { get; private set; }
	public float deltaTime { get; private set; }
	
	public override string ToString ()
	{
 	    // Joins the five fields with commas in declaration order.
 	    return phase.ToString() + "," + fingerId + "," + position + "," + deltaPosition + "," + deltaTime;
	}
	
	public const int MOUSE_POINTER_FINGER_ID = 9999;
}
