/*
 * A slot that holds one bound entity under its Pivot. Bind parents the entity there, either
 * snapped into place or, without snap, left where it is. In that case LateUpdate zooms it down
 * onto the pivot over 0.5 s, then shakes the camera and tells the SSlotted stage about the slam.
 * When the slot is enabled later than its container, LateUpdate also pops its scale up with a
 * squash-and-stretch.
 */
using System;
using UnityEngine;

public class ESlot : Entity
{
	public UnityEngine.Transform Model;
	public UnityEngine.Transform Pivot;
	public UnityEngine.Color TintColor = UnityEngine.Color.white;
	public bool RandomizeModel90 = false;
	public Entity BoundItem;
	public float boundTime;
	private float activationTime;
	private bool requireZoom;
	public SlotStats Stats;

	public float TimeSinceActivation => Time.time - this.activationTime;

	/// <summary>
	/// A slot counts as unlocked exactly while its GameObject is active.
	/// </summary>
	public bool Unlocked => this.gameObject.activeSelf;
	public bool Available => BoundItem == null && this.Unlocked;
	public float TimeSinceBound => Time.time - boundTime;

	public void Bind(Entity other, bool snap = false)
	{
		this.BoundItem = other;
		boundTime = Time.time;
		if (other != null) {
			other.transform.SetParent(Pivot, true);
			if (snap) {
				other.transform.localScale = Vector3.one;
				other.transform.localPosition = Vector3.zero;
				other.transform.localRotation = Quaternion.identity;
			}
		}
		// Snapped items need no zoom; any other bind, including unbinding with null, arms it.
		requireZoom = !snap;
	}

	public void Awake()
	{
		if (RandomizeModel90) {
			RandomizeRotation();
		}
	}

	[ContextMenu("Randomize rotation")]
	public void RandomizeRotation()
	{
		// Rotates by 90° times sibling index mod 4 on top of the current rotation, so index 5
		// turns it 90°; repeated calls accumulate.
		Model.transform.localRotation = Quaternion.AngleAxis(90f * (transform.GetSiblingIndex() % 4), Vector3.up) * Model.transform.localRotation;
	}

	public void OnEnable()
	{
		if (BoundItem != null) {
			BoundItem.transform.localPosition = Vector3.zero;
		}
		// If the item was bound in this same frame, activation is set to -1, so
		// TimeSinceActivation is large and the pop is skipped.
		this.activationTime = Time.time > boundTime ? Time.time : -1;
		// A slot enabled after its container applies the first pop frame now, so it is never drawn
		// once at full size.
		if (Container != null && TimeSinceActivation < Container.TimeSinceActivation) {
			LateUpdate();
		}
	}

	public void LateUpdate()
	{
		if (requireZoom && BoundItem != null && BoundItem.transform.parent == Pivot) {
			float f = Easing.StatefulPowerIn(this.TimeSinceBound, Time.deltaTime, 0.5f, 4);
			float g = Easing.StatefulPowerOut(this.TimeSinceBound, Time.deltaTime, 0.4f, 4);
			float h = Easing.StatefulPowerOut(this.TimeSinceBound, Time.deltaTime, 0.5f, 3);

			var pos = BoundItem.transform.localPosition;
			if (pos.y >= 0) {
				pos.y = Mathf.Lerp(pos.y, 0, f);
			} else {
				pos.y = Mathf.Lerp(pos.y, 0, g);
			}

			// Over 0.5 s the target height falls from 0.5 to 0 with a steep ease-in, and position
			// and rotation are pulled toward it and toward identity by eased fractions.
			BoundItem.transform.localPosition = Vector3.Lerp(BoundItem.transform.localPosition, Vector3.up * Easing.PowerIn(0.5f, 0, 6, Mathf.InverseLerp(0, 0.5f, TimeSinceBound)), g);
			BoundItem.transform.localRotation = Quaternion.Lerp(BoundItem.transform.localRotation, Quaternion.identity, h);
			if (this.TimeSinceBound >= 0.5f) {
				this.requireZoom = false;
				var slottedStage = Container as SSlotted;

				var dir = (transform.position - Scene.Instance.CameraManager.MainCamera.transform.position).normalized;

				// Shakes the camera, pushed back along the camera-to-slot direction.
				Scene.Instance.CameraManager.Shake(0.02f, 0.2f, -0.1f * dir);
				slottedStage.NotifyTowerSlam(this);
			}
		}

		// Once the slot has been active as long as its container, which also covers being enabled
		// together or activation -1, it stays at full scale.
		if (this.TimeSinceActivation >= Container.TimeSinceActivation) {
			transform.localScale = Vector3.one;
		} else {
			// Scale grows from 0.1 to 1 over 0.2 s; then width bubbles from 0.5 to 1 by 1 s while
			// height is its inverse, so width 0.5 gives height 2.
			float popScale = Easing.PowerInOut(0.1f, 1f, 3f, Mathf.InverseLerp(0f, 0.2f, TimeSinceActivation));
			float widthScale = Easing.BubbleEase(0.5f, 1f, 1, 5, Mathf.InverseLerp(0.2f, 1f, TimeSinceActivation));
			float heightScale = 1f / widthScale;
			transform.localScale = popScale * new Vector3(widthScale, heightScale, widthScale);
		}
	}

	[System.Serializable]
	public struct SlotStats
	{
		public float Damage;
		public int Kills;
	}
}
