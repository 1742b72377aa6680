/*
 * Keeps a shadow sprite under its parent at a fixed offset, with the height settled on the ground
 * below and the initial world rotation kept. It recomputes only after the point moves more than
 * 0.01 units. Its height eases toward the mean of four downward ray hits on the mesh collider, or
 * toward the terrain height.
 */
using System;
using UnityEngine;

public class ShadowProject : MonoBehaviour {
	public static readonly Vector2[] _directions = new Vector2[] { new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, -1) };
	public float Height = 0.01f;
	public Terrain Raycast;
	public MeshCollider Collider;

	private Vector3 oldPos = new Vector3(1000, 1000, 1000);
	[NonSerialized]	private Vector3 localPosition;
	[NonSerialized]	private Quaternion initialRotation;

	[NonSerialized] public SpriteRenderer Sprite;
	[NonSerialized] private float spriteAlpha;

	public void Awake() {
		localPosition = transform.localPosition;
		initialRotation = transform.rotation;
		Sprite = GetComponent<SpriteRenderer>();
		spriteAlpha = Sprite != null ? Sprite.color.a : 0;
	}

	private float targetHeight;

	public void LateUpdate() {
		Vector3 pos = transform.parent.TransformPoint(localPosition);
		// The threshold 0.0001 is 0.01 squared. oldPos starts far away, so the first frame always
		// places the shadow.
		if ((pos - oldPos).sqrMagnitude > 0.0001f) {
			if (Raycast != null || Collider != null) {
				if (Collider != null) {
					RaycastHit hit;
					targetHeight = 0;
					for (int i = 0; i < _directions.Length; i++) {
						var dir = _directions[i];
						// Each ray starts 10 units up, offset 0.1 units along one of the four
						// directions, and reaches 100 units. A miss adds 0, which pulls the
						// average down.
						targetHeight += Collider.Raycast(new Ray(pos + (Vector3)(dir.Y(0)) * 0.1f + Vector3.up * 10, Vector3.down), out hit, 100) ? hit.point.y : 0;
					}
					targetHeight /= _directions.Length;
				} else {
					targetHeight = Raycast.SampleHeight(pos);
				}
				// Negative heights clamp to 0.
				targetHeight = Mathf.Max(0, targetHeight);
				if (targetHeight != -1) {
					Height = Easing.PowerEase(Height, targetHeight, 2, Time.deltaTime * 30);
				}
			}
			pos.y = Height;
			transform.position = pos;
			transform.rotation = initialRotation;
			oldPos = pos;
		}
	}

	public void SetAlpha(float alpha) {
		if (Sprite != null) {
			Sprite.color = Sprite.color.SetA(spriteAlpha * alpha);
		}
	}
}
