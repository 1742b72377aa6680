/*
 * Drives one mode button of the alchemy tab. UITAlchemy calls Initialise with the button's slot
 * index, pushes a price through SetCost while idle, and gets SelectMode back from Select. Update
 * compares the tab's ModeId with Index to pick the selected, enabled or disabled background, and
 * greys the button when it has no price.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICModeBtn : MonoBehaviour
{
	[NonSerialized] public UITAlchemy Alchemy;
	[NonSerialized] public int Index;
	public RectTransform Transform;
	public Image IMG_Background;
	public Image IMG_CostIcon;
	public TMP_Text Text;
	public Sprite SPR_BGDisabled;
	public Sprite SPR_BGEnabled;
	public Sprite SPR_BGSelected;

	private float visibleTime = -1f;
	public bool Visible;
	public float TimeSinceVisible => Time.time - visibleTime;

	private ResourceSet Cost;

	public void Initialise(UITAlchemy alchemy, int index)
	{
		Alchemy = alchemy;
		Index = index;
		Visible = true;
		// A time 100 seconds in the past makes GetVisibility report fully shown at once, with no
		// fade-in.
		visibleTime = -100f;
	}
	public void SetVisible(bool visible, bool animate = true)
	{
		if (Visible != visible)
		{
			Visible = visible;
			visibleTime = animate ? Time.time : -100f;
		}
	}
	public float GetVisibility_Slide() => Easing.PowerInOut(0, 1, 2, GetVisibility());
	public float GetVisibility_Show() => Easing.PowerOut(0, 1, 2, GetVisibility(0.5f));
	/// <summary>
	/// Shown buttons ramp from 0 to 1 over inDur seconds after inDelay, and hidden ones ramp from 1
	/// to 0 over outDur. For example, 0.25 s after SetVisible(true) with the defaults this gives
	/// 0.5.
	/// </summary>
	public float GetVisibility(float inDelay = 0, float outDelay = 0, float inDur = 0.5f, float outDur = 0.5f)
		=> Visible ? Mathf.InverseLerp(0, inDur, TimeSinceVisible - inDelay) : Mathf.InverseLerp(outDur, 0, TimeSinceVisible - outDelay);

	public void Update()
	{
		IMG_Background.sprite = Alchemy.ModeId == Index ? SPR_BGSelected : (Cost.IsNone ? SPR_BGDisabled : SPR_BGEnabled);
		IMG_Background.color = Cost.IsNone ? Color.gray : Color.white;
	}
	public void SetCost(ResourceSet cost)
	{
		Cost = cost;
		var none = cost.IsNone;
		var game = Alchemy.Game;
		IMG_CostIcon.sprite = none ? game.GetResource(Currency.Premium).IconD :  game.GetResourceIcon(cost);
		Text.color = none ? new Color(0.3f, 0.3f, 0.3f, 1f) : game.GetResourceColour(cost, Color.white);
		Text.text = none ? "0" : UIGame.StringifyValue(cost.Amount, false);
	}
	public void Select()
	{
		// Buttons without a price ignore clicks.
		if (Cost.IsNone)
			return;
		Alchemy.SelectMode(this);
	}
}
