/*
 * Swings the local Y rotation to a random angle in -90..90 over 0.25 to 1 seconds, zeroing X and
 * Z, then rests 0.5 to 4 seconds and repeats. The loop is started by name so OnDisable can stop it
 * by name.
 */
using UnityEngine;
using System.Collections;

public class AnimateWind : MonoBehaviour {

	Animation windAnim;
	
	void OnEnable () {
		StartCoroutine("coStart");
	}
	
	void OnDisable () {
		StopCoroutine("coStart");
	}
	
	IEnumerator coStart () {
		while (enabled) {
			float angle = Random.Range(-90f,90f);

			yield return StartCoroutine(Globals.coTweenLerp(Random.Range(0.25f, 1f), 
				new Vector3(0f, transform.localEulerAngles.y, 0f), 
				new Vector3(0f, angle, 0f),
				delegate(Vector3 t){transform.localEulerAngles = t;},
				Globals.easeInOutCubic));

			yield return new WaitForSeconds(Random.Range(0.5f,4f));
		}
	}
}
