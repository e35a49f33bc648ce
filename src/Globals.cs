/*
 * Holds the time a scene load began and the tween helpers. Each coTweenLerp overload applies one
 * float easing function to every component of its type (x, y and z, or r, g, b and a) and hands
 * the result to coTween. A MonoBehaviour must run the returned IEnumerator with StartCoroutine.
 * The three ease functions match the ease parameter: (start, end, progress from 0 to 1).
 */
using UnityEngine;
using System;
using System.Collections;

public static class Globals {
	
	/// <summary>
	/// UTC time at which the last scene load began; LoadRoot uses it to tell how long the load took.
	/// </summary>
	public static DateTime startLoadTime;
	
	/// <summary>
	/// Sets the eased value between start and end each frame by Time.deltaTime, and ends on end.
	/// </summary>
	public static IEnumerator coTweenLerp(float time, float start, float end, Action<float> setter, Func<float, float, float, float> ease) {
		return coTween(time, start, end, setter, (a, b, t) => ease(a, b, t));
	}
	
	public static IEnumerator coTweenLerp(float time, Vector2 start, Vector2 end, Action<Vector2> setter, Func<float, float, float, float> ease) {
		return coTween(time, start, end, setter, (a, b, t) => new Vector2(ease(a.x, b.x, t), ease(a.y, b.y, t)));
	}
	
	public static IEnumerator coTweenLerp(float time, Vector3 start, Vector3 end, Action<Vector3> setter, Func<float, float, float, float> ease) {
		return coTween(time, start, end, setter, (a, b, t) => new Vector3(ease(a.x, b.x, t), ease(a.y, b.y, t), ease(a.z, b.z, t)));
	}
	
	public static IEnumerator coTweenLerp(float time, Color start, Color end, Action<Color> setter, Func<float, float, float, float> ease) {
		return coTween(time, start, end, setter, (a, b, t) => new Color(ease(a.r, b.r, t), ease(a.g, b.g, t), ease(a.b, b.b, t), ease(a.a, b.a, t)));
	}
	
	/// <summary>
	/// Progress is elapsed / time, so the first frame sets the value for progress 0, and elapsed
	/// grows only after each yield. A 1 s tween at 60 frames a second therefore sets about 60 eased
	/// values and then end exactly. A time of 0 or less skips the loop and only sets end.
	/// </summary>
	static IEnumerator coTween<T>(float time, T start, T end, Action<T> setter, Func<T, T, float, T> lerp) {
		float elapsed = 0f;
		while (elapsed < time) {
			setter(lerp(start, end, elapsed / time));
			yield return 0;
			elapsed += Time.deltaTime;
		}
		setter(end);
	}
	
	/// <summary>
	/// Cubic from rest: at value 0.5 it gives start + 0.125 × (end − start), one eighth of the way.
	/// </summary>
	public static float easeInCubic(float start, float end, float value) {
		end -= start;
		return end * value * value * value + start;
	}
	
	/// <summary>
	/// Shifting value down by one mirrors the ease-in: at value 0.5 the cube is −0.125, so the
	/// result is 87.5% of the way.
	/// </summary>
	public static float easeOutCubic(float start, float end, float value) {
		value--;
		end -= start;
		return end * (value * value * value + 1) + start;
	}
	
	/// <summary>
	/// Value is doubled, so the first half of the tween eases in up to the midpoint and the second
	/// half eases out. At value 0.75: 1.5, then −0.5, so the result is start + (end − start) / 2 ×
	/// 1.875, which is 93.75% of the way.
	/// </summary>
	public static float easeInOutCubic(float start, float end, float value) {
		value /= .5f;
		end -= start;
		if (value < 1)
			return end / 2 * value * value * value + start;
		value -= 2;
		return end / 2 * (value * value * value + 2) + start;
	}
}
