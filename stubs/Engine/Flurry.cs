// Stand-in for the Flurry analytics service: it logs what would be reported.
using UnityEngine;

public static class Flurry {
	public static void SetLocation(float latitude, float longitude, float horizontalAccuracy, float verticalAccuracy) {
		MonoBehaviour.print("Flurry location " + latitude + "," + longitude + " accuracy " + horizontalAccuracy + "," + verticalAccuracy);
	}
}
