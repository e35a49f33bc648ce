/*
 * Pulls the transform's local x and y toward target with a damped spring, integrated each frame by
 * explicit Euler steps. Acceleration and speed are both clamped, and z is left unchanged. Start
 * sets target to the starting position, and OnEnable clears motion.
 */
using UnityEngine;

public class MassSpring : MonoBehaviour {
  public Vector2 target_;

  public Vector2 target {
    get {
      return target_;
    }set {
      target_ = value;
    }
  }

  [System.NonSerialized]
  public Vector2 pos;
  public Vector2 speed;
  public Vector2 acc;
  public float stiffness = 10;
  public float damping = 20;
  public float maxAccMagnitude = 1000;
  public float maxSpeedMagnitude = 250;

  protected virtual void Start() {
    pos = target = transform.localPosition;
  }

  protected virtual void OnEnable() {
    speed = Vector2.zero;
    acc = Vector2.zero;
    pos = transform.localPosition;
  }

  public virtual void Update() {
    float dt = Time.deltaTime;
    if (dt > 0.05f) {
      // Capping the step at 0.05 seconds keeps a long frame from overshooting.
      dt = 0.05f;
    }
    // With stiffness 10, an offset of 100 and zero speed, acc is 1000, exactly the cap.
    acc = stiffness * (target - pos) - speed * damping;
    float mag = acc.magnitude;
    if (mag > maxAccMagnitude) {
      acc *= maxAccMagnitude / mag;
    }
    speed += acc * dt;
    mag = speed.magnitude;
    if (mag > maxSpeedMagnitude) {
      speed *= maxSpeedMagnitude / mag;
    }
    pos += speed * dt;
    transform.localPosition = new Vector3(pos.x, pos.y, transform.localPosition.z);
  }
}
