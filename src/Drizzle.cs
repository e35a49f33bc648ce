/*
 * Stops emission on every child particle system and caps each live particle's remaining lifetime
 * at 2 seconds, so the drizzle clears quickly before the base wait for empty systems.
 */
using UnityEngine;
using System.Collections;


public class Drizzle : Weather {
	
	public override IEnumerator coStop () {

		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem system in systems) {
			system.enableEmission = false;
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[system.particleCount];
			int count = system.GetParticles(particles);
			for (int i=0; i<count; i++) {
				float time = particles[i].lifetime;
				if (time > 2f) {
					time = 2f;
				}
				particles[i].lifetime = time;
			}
			system.SetParticles(particles,count);
		}

		yield return StartCoroutine(base.coStop());

	}
}
