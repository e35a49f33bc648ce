using UnityEngine;

/// <summary>
/// Raises MouseUpEvent when a press that began on this object's collider is released.
/// </summary>
public class Button : MonoBehaviour {

  public delegate void ButtonHandler(Button button);

  public event ButtonHandler MouseUpEvent;

  MouseTracker tracker;

  void Start () {
    tracker = new MouseTracker(GetComponent<Collider>(), null, null, (t, p) => {
      if (MouseUpEvent != null) {
        MouseUpEvent(this);
      }
    });
  }

  void Update () {
    tracker.Update();
  }
}
