// Stand-in for FastBloom, Unity's bloom image effect on the camera. Without a renderer it only
// holds its state: on or off, and its intensity.
using UnityEngine;

public class FastBloom : MonoBehaviour {
	public float intensity = 1;
}
