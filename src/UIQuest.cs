/*
 * Slides a quest panel in and out through its pivot and runs a timed two-stage flow. About a
 * second after enabling it delivers 100 standard currency. A second later it disables itself and
 * hides after one more second.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIQuest : MonoBehaviour {

	public bool IsActive;

	private int stageId = 0;

	private float stageIdTime = 0f;

	private float activeTime = -1f;

	public float TimeSinceActive
	{
		get { return Time.time - activeTime; }
	}

	public float TimeSinceStage
	{
		get { return Time.time - stageIdTime; }
	}

	public void SetEnabled(bool enable)
	{
		if (IsActive == enable) {
			return;
		}

		IsActive = enable;

		activeTime = Time.time;

		if(IsActive) {
			gameObject.SetActive (true);

			stageId = 0;

			stageIdTime = Time.time;
		}

		else {
			// Disabling from stage 0 jumps to stage 1, which still delivers the reward.
			SetStageId (1);
		}
	}

	public void Update()
	{
		if (!IsActive) {
			if (TimeSinceActive > 1f) {
				gameObject.SetActive (false);
			}

			return;
		}

		if (IsActive) {
			if (stageId == 0 && TimeSinceStage > 1f) {
				SetNextStage ();
			}

			if (stageId == 1 && TimeSinceStage > 1f) {
				SetNextStage ();
			}
		}
	}

	public void LateUpdate()
	{
		RectTransform rt = (RectTransform) transform;

		Vector2 pivot = rt.pivot;

		// Pivot y rises from 0 to 1 over 0.5 s when shown and falls back over 0.3 s when hidden.
		pivot.y = (IsActive ? Mathf.InverseLerp (0f, 0.5f, TimeSinceActive) : Mathf.InverseLerp (0.3f, 0f, TimeSinceActive));

		rt.pivot = pivot;
	}

	private void SetNextStage()
	{
		SetStageId (stageId + 1);
	}

	private void SetStageId(int newStageId)
	{
		if (stageId == newStageId) {
			return;
		}

		if (IsPassing (stageId, newStageId, 1)) {
			Singleton<Game>.Instance.Deliver (new Game.ResourceDelivery (new ResourceSet (Currency.Standard, 100f), -1f, 0f), true);
		}

		if (IsPassing (stageId, newStageId, 2)) {
			// The nested SetStageId(1) returns early because stageId is still 1 here; the
			// assignment below then sets it to 2.
			SetEnabled (false);
		}

		stageId = newStageId;

		stageIdTime = Time.time;
	}

	private bool IsPassing(int oldStageId, int newStageId, int stage)
	{
		return oldStageId < stage && newStageId >= stage;
	}

}
