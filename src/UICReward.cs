/*
 * Recolours one outcome label of the alchemy roll and its tag each frame, using the state
 * UITAlchemy sets and the time since that state began.
 */
using TMPro;
using UnityEngine;

public class UICReward : MonoBehaviour
{
	public float PercentageModifier;
	public TMP_Text Text;
	public TMP_Text TXT_Tag;
	private float stateTime;
	private Color color;

	[System.NonSerialized] public float Visibility = 1f;
	[System.NonSerialized] public States State = States.None;
	public float TimeSinceState => Time.time - stateTime;

	public enum States
	{
		None = -1,
		Normal,
		Disabled,
		Hovering,
		Settled,
	}
	public void Awake()
	{
		color = Text.color;
	}

	public void SetVisible(float visible)
	{
		Visibility = visible;
		gameObject.SetActive(visible > 0f);
	}

	public void SetState(States state)
	{
		// Returning early keeps stateTime from restarting, so the hover fade and settled pulse
		// time from the first change.
		if (State == state)
			return;
		State = state;
		stateTime = Time.time;
		Text.fontStyle = state == States.Settled ? FontStyles.Bold : FontStyles.Normal;
		TXT_Tag.fontStyle = Text.fontStyle;
	}

	public void Update()
	{
		Text.color = State == States.Disabled ? new Color(0.3f, 0.3f, 0.3f, 1f) :
			(State == States.Hovering ? Color.Lerp(color, color.SetA(1f), Mathf.InverseLerp(0f, 0.3f, TimeSinceState)) :
			(State == States.Settled ? Color.Lerp(color, Color.white, (0.5f - 0.5f * Mathf.Cos(TimeSinceState * 3.14f * 3f)) * 0.7f) :
			color));
		TXT_Tag.color = Text.color;
	}
}
