/*
 * Drives the castle's look from the game's castle level. It toggles level-bound child transforms,
 * shows the level number with a pop when a new level is revealed, bobs and sways the visuals, and
 * scrubs the animator to the three-second clip segment for the current level. LateUpdate does all
 * of this each frame. It reads its container as an SCastle, whose IsAnimationWaiting flag and
 * activation time decide whether the level-up is being played. Awake must run first to record the
 * rest pose that bob and sway are added to.
 */
using System;
using TMPro;
using UnityEngine;

public class ECastle : Entity
{
	public Transform Visuals;
	private Vector3 visualsPosition;
	private Quaternion visualsRotation;
	public Animator Animator;
	public Transform IncomePivot;
	public TMP_Text TXT_Level;
	[NonSerialized]
	public bool Hatched;
	public TFormLevelData[] TForms;
	public float Magnitude = 0.1f;
	public Vector3 RotationRate = new Vector3(0.4f, 0, 1f);
	public Vector3 RotationMagnitude = new Vector3(9f, 0, 4f);

	/// <summary>
	/// Last level applied; -1 makes the first LateUpdate call UpdateVisuals.
	/// </summary>
	int level = -1;

	public int Level => this.Game.Stats.CastleLevel;

	public void Awake()
	{
		visualsPosition = Visuals.localPosition;
		visualsRotation = Visuals.localRotation;
	}

	public void UpdateVisuals()
	{
		for (int i = 0; i < TForms.Length; ++i) {
			var tform = TForms[i];
			bool active = false;
			for (int j = 0; j < tform.LevelRanges.Length; ++j) {
				var range = tform.LevelRanges[j];
				// Start is inclusive and End exclusive, and any matching range activates the
				// transform; Start 2, End 5 shows it at levels 2, 3 and 4.
				if (this.Level >= range.Start && this.Level < range.End) {
					active = true;
				}
			}
			tform.Transform.gameObject.SetActive(active);
		}
	}

	public void LateUpdate()
	{
		SCastle stage = (SCastle)Container;
		if (stage == null) {
			return;
		}

		if (this.level != this.Level) {
			this.level = this.Level;
			UpdateVisuals();
		}

		if (TXT_Level != null) {
			// While a level-up waits to be shown, scaleTime starts at -1.5 on activation and
			// reaches 0 at 1.5 s, and below 0 the label still shows the previous level; otherwise
			// 1000 skips the effect.
			float scaleTime = stage.IsAnimationWaiting ? Container.TimeSinceActivation - 1.5f : 1000f;
			var labelTransform = TXT_Level.transform;
			TXT_Level.text = (Level + (scaleTime < 0 ? -1 : 0)).ToString();
			// Around scaleTime 0 the scale rises to about 1.3 within 0.15 s, then eases back to 1
			// by scaleTime 1 and stays there.
			labelTransform.localScale = Vector3.one * (scaleTime > 1f ? 1f : Easing.PowerOut(1f, Easing.PowerInOut(1.3f, 1f, 2f, Mathf.InverseLerp(0f, 1f, scaleTime)), 2f, Mathf.InverseLerp(-0.05f, 0.1f, scaleTime)));
		}

		// Maps the first 25 s after activation to 0..1 for the rise-and-settle offset; the sine
		// term adds a bob of amplitude Magnitude with a 10 s period.
		float time = Mathf.InverseLerp(0, 25, Container.TimeSinceActivation);
		// set upgrade animation stuffs
		Visuals.localPosition = visualsPosition
			+ new Vector3(0, Easing.BubbleEase(Easing.PowerOut(2, 0.3f, 3, Mathf.InverseLerp(0, 0.05f, time) ), 0, 1, 5f, time), 0f)
			+ new Vector3(0f, Magnitude * Mathf.Sin(Time.time * Mathf.PI / 5f), 0f);

		// sway
		float t = Time.time;
		// Each axis sways by its magnitude in degrees at its rate in radians per second; the
		// default zero y values leave yaw untouched.
		Visuals.localRotation = visualsRotation * Quaternion.AngleAxis(RotationMagnitude.z * Mathf.Sin(t * RotationRate.z), Vector3.forward) 
			* Quaternion.AngleAxis(RotationMagnitude.y * Mathf.Sin(t * RotationRate.y), Vector3.up) * Quaternion.AngleAxis(RotationMagnitude.x * Mathf.Sin(t * RotationRate.x), Vector3.right);
		
		if (Animator != null) {
			var entry = Animator.GetCurrentAnimatorStateInfo(0);
			var clipInfo = Animator.GetCurrentAnimatorClipInfo(0);
			var clip = clipInfo[0].clip;
			// Each level owns 3 s of the clip, expressed as normalized time; with a 30 s clip at
			// level 4, from is 0.3 and to is 0.4 minus 1/60, stopping just short of the next
			// segment.
			float from = 3 * (level - 1) / clip.length;
			float to = 3 * level / clip.length - (1f/60f);

			// Outside a level-up the animator holds at the end of the current segment; in the
			// first second after activation it holds at the segment start.
			if (!(stage.IsAnimationWaiting)) {
				from = to;
			}

			if (stage.TimeSinceActivation < 1f) {
				to = from;
			}

			// Plays forward only while short of the target, jumping to the segment start if behind
			// it; otherwise it freezes and snaps to the target when more than 0.01 away.
			if (entry.normalizedTime < to && to > from) {
				Animator.speed = 1;
				if (entry.normalizedTime < from) {
					Animator.Play(entry.shortNameHash, 0, from);
				}
			} else {
				Animator.speed = 0;
				if (Mathf.Abs(entry.normalizedTime - to) > 0.01f) {
					Animator.Play(entry.shortNameHash, 0, to);
				}
			}
		}
	}

	public void SetHatched(bool hatched)
	{
		this.Hatched = hatched;
	}

	[Serializable]
	public struct TFormLevelData
	{
		public Transform Transform;
		public LevelRange[] LevelRanges;

		[Serializable]
		public struct LevelRange
		{
			public int Start;
			public int End;
		}
	}
}
