/*
 * Stops emission on every child particle system and deactivates child objects holding a WindZone.
 * It then yields one frame at a time until no system has live particles, so callers can wait on
 * it.
 */
using UnityEngine;
using System.Collections;


public class Weather : MonoBehaviour {
	
	public virtual IEnumerator coStop () {
		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem system in systems) {
			system.enableEmission = false;

			foreach (Transform o in system.transform) {
				Component c = o.GetComponent("WindZone");
				if (c != null) {
					c.gameObject.SetActive(false);
				}
			}
		}
		
		bool hasOne = true;
		while (hasOne) {
			hasOne = false;
			foreach (ParticleSystem system in systems) {
				if (system.particleCount > 0) {
					hasOne = true;
				}
			}
			yield return 0;
		}
	}
}
