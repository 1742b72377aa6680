/*
 * A results panel that pops in after an optional delay and counts up rounds, gems and scraps from
 * UITQuest. Each counter takes 0.3 seconds, and each starts 0.4 seconds after the one before.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITQuestResult : MonoBehaviour
{
	public UITQuest QuestUI;
	public DynamicTextSet DynamicText;
	[System.NonSerialized]
	float showTime = -1f;

	public float TimeSinceShow { get { return Time.time - showTime; } }
	public bool IsShowing { get { return showTime >= 0f; } }

	public void Awake()
	{
		DynamicText.Initialise();
	}
	public void Show(float delay = 0f)
	{
		// A future showTime makes IsShowing true at once while TimeSinceShow stays negative, so
		// every InverseLerp clamps to 0 until the delay passes.
		showTime = Time.time + delay;
		gameObject.SetActive(true);
	}

	public void LateUpdate()
	{
		transform.localScale = Vector3.one * Easing.BubbleEase(0f, 1f, 0.5f, 3f, Mathf.InverseLerp(0f, 1f, TimeSinceShow));

		var delay = 0f;
		var time = 0.7f;
		// EndRound is a zero-based round id, hence plus one.
		DynamicText.SetDynamic("Rounds", ((QuestUI.Run.EndRound + 1) * Mathf.InverseLerp(time, time + 0.3f, TimeSinceShow)).ToString("0"));

		delay += 0.4f;
		time = 0.7f + delay;
		DynamicText.SetDynamic("Gems", UIGame.StringifyValue(QuestUI.TotalGems * Mathf.InverseLerp(time, time + 0.3f, TimeSinceShow)));

		delay += 0.4f;
		time = 0.7f + delay;
		DynamicText.SetDynamic("Scraps", UIGame.StringifyValue(QuestUI.TotalScraps * Mathf.InverseLerp(time, time + 0.3f, TimeSinceShow)));


		DynamicText.Push();
	}

	public void Hide()
	{
		if (IsShowing)
		{
			gameObject.SetActive(false);
			showTime = -1;
		}
	}
}
