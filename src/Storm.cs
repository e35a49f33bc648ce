/*
 * While enabled, flashes every 3 seconds: bloom ramps up, this renderer fades in while every
 * LightningGenerator fires, then a second bloom ramp runs, after which bloom and bolts are hidden.
 * OnEnable stores this instance in inst and finds the scene's FastBloom, which coFlash
 * dereferences. coStop lets a running flash finish before disabling, then runs the base particle
 * wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Storm : Weather {
	
	public static Storm inst;
	public float timeScale = 1f;

	public LightningGenerator[] _lightnings;
	
	MeshRenderer thisRenderer;
	
	IEnumerator coStart () {
		yield return 0;
		while (enabled) {
			Flash();
			yield return new WaitForSeconds(3);
		}
	}
	
	void OnDisable () {
		StopCoroutine("coStart");
		if (glowEffect) {
			glowEffect.enabled = false;
		}
	}
	
	void OnEnable () {
		inst = this;
		glowEffect = (FastBloom)GameObject.FindObjectOfType(typeof(FastBloom));
		StartCoroutine("coStart");
	}
	
	FastBloom glowEffect;
	bool _flashing = false;
	
	public void Flash() {
		StartCoroutine(coFlash());
	}
	
	public override IEnumerator coStop () {
		while (_flashing) {
			yield return 0;
		}
		// Disabling triggers OnDisable, which stops the flash loop and turns bloom off.
		enabled = false;
		yield return StartCoroutine(base.coStop());

	}
	
	Coroutine[] coroutines;
	
	IEnumerator coFlash() {
		_flashing = true;
		float time = 0.2f*timeScale;
		float current = 0;
		Material mat = renderer.material;
		Color invisible = mat.color;
		invisible.a = 0;
		Color full = mat.color;
		
		glowEffect.enabled = true;
		while (current < time) {
			// Both ramps last 0.2 × timeScale seconds; this one goes from 0 to 2, the second from
			// 1 to 3.
			glowEffect.intensity = Mathf.Lerp(0f,2f,current/time);
			current += Time.deltaTime;
			yield return 0;
		}
		glowEffect.enabled = false;
		
		renderer.enabled = true;
		for (int i=0; i<_lightnings.Length; i++) {
			_lightnings[i].Generate(timeScale);
		}
		
		yield return StartCoroutine(Globals.coTweenLerp(timeScale*0.2f, invisible, 
			full, delegate(Color t){
				mat.color = t;
			},Globals.easeInCubic));
		
		renderer.enabled = false;
		
		current = 0f;
		glowEffect.enabled = true;
		while (current < time) {
			glowEffect.intensity = Mathf.Lerp(1f,3f,current/time);
			current += Time.deltaTime;
			yield return 0;
		}
		glowEffect.enabled = false;
		
		for (int i=0; i<_lightnings.Length; i++) {
			_lightnings[i]._thisRenderer.enabled = false;
		}
		mat.color = full;
		_flashing = false;
	}
}
