/*
 * Projects a shadow sprite onto a globe below its parent's offset point. It sits on the closest
 * sphere point, turns to face along the surface normal, and fades and spreads with height. At
 * height d the alpha is divided by d/2+1, so at d=2 it halves, and the scale moves halfway toward
 * a uniform size.
 */
using System;
using UnityEngine;

public class ShadowProjectSphere : MonoBehaviour {
	[NonSerialized] private float initialAlpha;
	public SGlobe Stage;
	[NonSerialized] private Vector3 localScale;
	[NonSerialized] private Vector3 localPosition;
	[NonSerialized] private Quaternion initialRotation;
	public SpriteRenderer Sprite;
	public float ZBias;

	public void Awake() {
		initialAlpha = Sprite.color.a;
		localScale = transform.localScale;
		localPosition = transform.localPosition;
		initialRotation = transform.rotation;
	}

	public void LateUpdate() {
		var parentPos = transform.parent.TransformPoint(localPosition);
		var sphere = Stage.SphereCollider;
		var pos = sphere.ClosestPoint(parentPos);
		var globeCenter = sphere.transform.position;
		var normal = (pos - globeCenter) / sphere.radius;
		var dist = Vector3.Dot(parentPos - pos, normal);
		Sprite.color = Sprite.color.SetA(initialAlpha / (dist * 0.5f + 1));
		// The uniform size is the sum of the original scale's components.
		var scaleLen = Vector3.Dot(localScale, Vector3.one);
		transform.position = pos + normal * ZBias;
		transform.rotation = Quaternion.LookRotation(Vector3.Cross(Vector3.right, normal), normal) * initialRotation;
		transform.localScale = Vector3.Lerp(Vector3.one * scaleLen, localScale, 1 / (dist * 0.5f + 1));
	}
}
