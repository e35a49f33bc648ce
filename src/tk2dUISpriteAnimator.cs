/*
 * Advances animation in LateUpdate by tk2dUITime.deltaTime instead of the engine's frame time.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/UI/Core/tk2dUISpriteAnimator")]
public class tk2dUISpriteAnimator : tk2dSpriteAnimator {
	public override void LateUpdate () 
	{
		this.UpdateAnimation( tk2dUITime.deltaTime );
	}
}
