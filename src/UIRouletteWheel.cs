/*
 * Runs the ad-rewarded bonus wheel. BeginSpin asks for confirmation and Spin shows a rewarded ad,
 * whose callback records the spin time and a target angle; LateUpdate then animates everything
 * from that time: the spin between 0.5 and 7 s, the raise between 7.5 and 8 s, ticks at each
 * segment edge, and lighting of the landed item. Claim passes the landed index to the technology's
 * RouletteSelect, and Intercept sends delivered resources out from that item's effect text.
 * spinTime is -1 when no spin has happened since activation, -2 after a claim, and the spin's
 * start time otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRouletteWheel : UIPage, IUpgradeIntercept
{
	/// <summary>
	/// Degrees per wheel segment; GetRouletteItem divides angles by it.
	/// </summary>
	private const float Arc = 45f;
	private const float SpinStartTime = 0.5f;
	private const float SpinEndTime = 7f;
	private const float RaiseStartTime = 7.5f;
	private const float RaiseEndTime = 8f;
	
	public DynamicTextSet DynamicText;
	public Image Source;
	public Button BTN_Spin;
	public RectTransform WheelReady;
	public RectTransform WheelHold;
	public RectTransform WheelSpinner;
	public RectTransform WheelContainer;
	RectTransformInfo sourceInfo;
	RectTransformInfo wheelInfo;
	public Graphic[] Graphics;
	public Graphic[] WaitingGraphics;
	public Graphic[] ResultGraphics;
	public UIRouletteItem[] Items;
	public Material Mat_Dim;
	public Material Mat_Lit;
	public Material Mat_Result;
	public Color Col_Dim = Color.white;
	public Color Col_Lit = Color.white;
	public Color Col_Result = Color.white;
	public Image IMG_Ticker;
	/// <summary>
	/// Starting at minus half a segment leaves the wheel resting in the middle of a segment.
	/// </summary>
	float spinStartAng = -Arc / 2;
	float spinEndAng = -Arc / 2;
	float spinTime = -1;
	int tickSegment = -1;
	float tickTime = -1;
	Vector3 startPos;
	public AudioSourceRandomizer Sound_TapButton;
	public AudioSourceRandomizer Sound_WheelTick;
	public AudioSourceRandomizer Sound_Stop;
	public AudioSourceRandomizer Sound_Accept;

	public float TimeSinceSpin => Time.time - spinTime;

	public new void Awake()
	{
		base.Awake();
		DynamicText.Initialise();
		wheelInfo = new RectTransformInfo(WheelContainer);
	}
	
	public override void Activate()
	{
		spinTime = -1;
		// Where the wheel flies in from: LateUpdate moves it from here to its laid-out position
		// over the first 0.5 s.
		startPos = Source.transform.position;

		for (int i = 0; i < Items.Length; i++)
		{
			Items[i].SetData(Singleton<Game>.Instance.Technology.GetRouletteActivation(i));
		}
		
		base.Activate();

		Sound_TapButton.PlayOrNull();
		Singleton<Scene>.Instance.TimeQuality.Require(1.5f, 0.0f);
	}
	
	public override void Deactivate()
	{
		base.Deactivate();
	}

	/// <summary>
	/// Because LateUpdate rotates the spinner by the negated angle, up becomes (sin θ, cos θ), so
	/// this returns the same angle when the spinner's parents are unrotated.
	/// </summary>
	float GetWheelRot() => Mathf.Atan2(WheelSpinner.up.x, WheelSpinner.up.y) * Mathf.Rad2Deg;
	int GetRouletteItem(bool live = true)
	{
		// The angle is wrapped into 0 to 360 and floored by Arc: 112.5 degrees gives segment 2,
		// which is then wrapped by the item count.
		var ang = Mathf.Repeat(live ? GetWheelRot() : spinEndAng, 360f);
		var result = Mathf.FloorToInt(ang / Arc);
		
		result = (result + Items.Length) % Items.Length;
		return result;
	}
	
	string GetDurString(float dur) => dur >= 0.0f
		? " for " + UIGame.StringifyTime(System.TimeSpan.FromSeconds(dur)) : string.Empty;
	string GetItemString(TechnologyGame.RouletteActivation activation, string defStr = "")
	{
		RouletteItem[] items = Singleton<Game>.Instance.Technology.RouletteItems;
		// An ItemId below zero means no activation, so the fallback text is used.
		return activation.ItemId >= 0
			? items[activation.ItemId].Description + GetDurString(activation.Duration) : defStr;
	}
	
	public void PushText(DynamicTextSet dynamicText)
	{
		// Get roulette item.
		TechnologyGame.RouletteActivation cachedItem = Singleton<Game>.Instance.Technology.Roulette;
		TechnologyGame.RouletteActivation item = Singleton<Game>.Instance.Technology.GetRouletteActivation(GetRouletteItem(false));
		
		// Select stuff..
		dynamicText.SetDynamic("DResult", GetItemString(item, string.Empty));
		dynamicText.SetDynamic("RResult", GetItemString(cachedItem, "Watch an ad to spin the wheel!"));
		// Another text set gets no spinner label while this page is open; otherwise it shows the
		// cached activation's time left, or "SPIN" when there is none.
		dynamicText.SetDynamic("SpinnerTxt", dynamicText != DynamicText && IsActive ? string.Empty
			: cachedItem.ItemId >= 0 ? UIGame.StringifyTime(System.TimeSpan.FromSeconds(cachedItem.Duration), UIGame.TimeFormat.TinySecondsPlus) : "SPIN");
	}

	public void LateUpdate()
	{
		float timeSinceActivation = TimeSinceActivation;

		// Push wheel info.
		wheelInfo.Apply(WheelContainer, 1f);
		
		// Push text.
		PushText(DynamicText);
		DynamicText.Push();

		// Handle lerped wheel components.
		float v = spinTime != -1 ? Easing.PowerInOut(0f, 1f, 4f, Mathf.InverseLerp(RaiseStartTime, RaiseEndTime, TimeSinceSpin)) : 0f;
		// v stays 0 until 7.5 s after a spin and reaches 1 at 8 s, moving the wheel from the ready
		// rect to the hold rect.
		WheelContainer.offsetMin = Vector2.Lerp(WheelReady.offsetMin, WheelHold.offsetMin, v);
		WheelContainer.offsetMax = Vector2.Lerp(WheelReady.offsetMax, WheelHold.offsetMax, v);
		WheelContainer.anchorMin = Vector2.Lerp(WheelReady.anchorMin, WheelHold.anchorMin, v);
		WheelContainer.anchorMax = Vector2.Lerp(WheelReady.anchorMax, WheelHold.anchorMax, v);
		WheelContainer.transform.position = Vector3.LerpUnclamped(startPos, WheelContainer.transform.position, Easing.PowerInOut(0, 1, 3, Mathf.InverseLerp(0, SpinStartTime, timeSinceActivation)));

		if (BTN_Spin != null && BTN_Spin.targetGraphic != null)
			BTN_Spin.targetGraphic.color = Singleton<Scene>.Instance.AdvertManager.RewardReady ? Color.white : new Color(1, 0, 0.2f);

		// Apply dynamics.
		var centre = (WheelContainer.offsetMin + WheelContainer.offsetMax) / 2.0f;
		float t = Mathf.InverseLerp(0.5f, 1.5f, timeSinceActivation);
		// Over 0.5 to 1.5 s after activation the wheel's offsets are scaled about their centre
		// with a bubble ease, growing from a small size.
		float sz = Easing.BubbleEase(Mathf.Lerp(0.2f, 0.8f, Mathf.InverseLerp(0.0f, 0.15f, t)), 1.0f, 1.0f, 5.0f, t);
		WheelContainer.offsetMin = Vector2.LerpUnclamped(centre, WheelContainer.offsetMin, sz);
		WheelContainer.offsetMax = Vector2.LerpUnclamped(centre, WheelContainer.offsetMax, sz);
		WheelContainer.transform.localScale = Vector3.one * Easing.PowerOut(0.9f, 1f, 2f, Mathf.InverseLerp(0f, 0.2f, timeSinceActivation));
		// BackOut runs from 0.5 to 7 s after the spin, so the wheel overshoots slightly before
		// settling on spinEndAng.
		WheelSpinner.localRotation = Quaternion.AngleAxis(-Easing.BackOut(spinStartAng, spinEndAng, 0.1f, Mathf.InverseLerp(SpinStartTime, SpinEndTime, TimeSinceSpin)), Vector3.forward);

		// Update graphics.
		UpdateGraphics(Graphics, TimeSinceActivation - 0.3f, TimeSinceDeactivation);
		UpdateGraphics(WaitingGraphics, spinTime >= 0 ? Mathf.InverseLerp(0, -1.0f, TimeSinceSpin - RaiseEndTime) : TimeSinceActivation - 0.5f, TimeSinceDeactivation, true, true);
		UpdateGraphics(ResultGraphics, spinTime >= 0 ? TimeSinceSpin - RaiseEndTime : -1f, TimeSinceDeactivation, true, true);

		// Calculate ticker rotation.
		float wheelAng = Mathf.Atan2(WheelSpinner.up.x, WheelSpinner.up.y) * Mathf.Rad2Deg;
		// The 7 degree offset puts the tick just before each segment edge; edgeDist is the signed
		// distance to the nearest edge.
		float edgeDist = (wheelAng + 7f) - (Mathf.Round((wheelAng + 7f) / Arc) * Arc);
		// A new segment index means an edge has passed the ticker, which restarts the flick and
		// plays one tick sound.
		int segment = Mathf.FloorToInt((wheelAng + 7f) / Arc);
		if (segment != tickSegment)
		{
			tickSegment = segment;
			tickTime = Time.time;
			Sound_WheelTick.PlayOrNull();
		}
		float tickerAng = Easing.BubbleEase(25, 0, 1, 5, Mathf.InverseLerp(0, 3, Time.time - tickTime));
		// Within 7.5 degrees of an edge the ticker is pulled toward Arc; at 3 degrees the blend is
		// 6 × 3 / 45 = 0.4, and at the edge itself it is fully Arc.
		if (edgeDist < 0)
			tickerAng = Mathf.Lerp(Arc, tickerAng, 6f * -edgeDist / Arc);
		else
			tickerAng = Mathf.Lerp(Arc, tickerAng, 6f * +edgeDist / Arc);
		IMG_Ticker.transform.localRotation = Quaternion.AngleAxis(tickerAng, Vector3.forward);

		// Handle stop.
		var lastT = TimeSinceSpin - Time.deltaTime;
		var thisT = TimeSinceSpin;
		
		// Comparing the previous frame's time with this one makes the stop sound play only on the
		// frame that crosses RaiseEndTime.
		if (lastT <= RaiseEndTime && thisT > RaiseEndTime)
			Sound_Stop.PlayOrNull();

		// Update item colours.
		for (int i = 0; i < Items.Length; i++)
		{
			UIRouletteItem item = Items[i];
			Material mat = null;
			
			// Outside a spin, TimeSinceSpin is Time.time plus 1 or 2, so the resting segment also
			// lights up once game time is past about 6 s.
			if (TimeSinceSpin > SpinEndTime)
			{
				mat = GetRouletteItem(false) == i
					? spinTime >= 0 ? Mat_Result : Mat_Lit : Mat_Dim;
			}
			else
			{
				mat = Mat_Dim;
			}

			// The result colour fades in from the lit colour over 0.2 s after the last tick.
			Color col = mat == Mat_Dim ? Col_Dim : mat == Mat_Lit ? Col_Lit : Color.Lerp(Col_Lit, Col_Result, Mathf.InverseLerp(0f, 0.2f, Time.time - tickTime));
			item.SetMaterial(mat, col);
		}
	}
	
	void UpdateGraphics(Graphic[] graphics, float time, float untime, bool doAlpha = true, bool doPivot = false)
	{
		// Update graphics.
		for (int i = 0; i < graphics.Length; i++)
		{
			var g = graphics[i];
			if (g == null)
				continue;
			
			// Each graphic starts 0.1 s after the one before it and stays inactive until its own
			// time is positive.
			float t = time - (0.1f * i);
			g.gameObject.SetActive(t > 0);
			if (t <= 0.0f)
				continue;
			
			float a = Mathf.InverseLerp(0.0f, doPivot ? 0.4f : 0.15f, t);

			// Handle alpha.
			if (doAlpha)
				g.color = g.color.SetA(a);
					
			// Handle pivot.
			if (doPivot)
			{
				var rt = g.rectTransform;
				// Pivot y eases from 1.5 to 0.5, sliding the graphic into place while it fades in.
				rt.pivot = new Vector2(0.5f, Easing.PowerOut(1.5f, 0.5f, 2.0f, a));
			}
		}
	}
	
	public bool Claim()
	{
		if (spinTime >= 0)
		{
			Game g = Singleton<Game>.Instance;
			int item = GetRouletteItem(false);
			g.Technology.RouletteSelect(item, this);
			// Setting -2 means only one claim per spin, and the next BeginSpin goes straight to
			// the ad prompt.
			spinTime = -2;

			return true;
		}

		return false;
	}

	public void BeginSpin()
	{
		if (spinTime >= 0)
		{
			Game g = Singleton<Game>.Instance;
			int item = GetRouletteItem(false);
			var impulse = g.Technology.GetRouletteItem(item).Upgrade.GetIsImpulse();
			if (impulse)
			{
				Claim();
				// Invoke finds the method by its name as a string, so renaming BeginSpin stops
				// this retry; after the claim, spinTime is -2, so the retry goes straight to the
				// ad prompt.
				Invoke("BeginSpin", 1f);
				return;
			}
		}

		if (Singleton<Scene>.Instance.AdvertManager.RewardReady)
		{
			Singleton<Game>.Instance.ShowConfirm("Bonus Wheel", "Watch an ad to spin the wheel?", result =>
			{
				if (!result)
					return;

				Spin();
			});
		}
		else
		{
			Singleton<Game>.Instance.ShowMessage("Bonus Wheel", "We're having trouble finding a video right now. Check back later!");
		}
	}

	public void Spin()
	{
		AdvertManager a = Singleton<Scene>.Instance.AdvertManager;
		var t = System.DateTime.Now;

		a.ShowRewardedAd(result =>
		{
			// A failed ad is ignored only if it ended within 10 s of the request; a failure after
			// longer still grants the spin.
			if (!result && (System.DateTime.Now - t) < System.TimeSpan.FromSeconds(10))
				return;
			
			spinTime = Time.time;
			spinStartAng = GetWheelRot();
			// The target is at least four full turns plus a random angle, snapped to a segment
			// boundary and then moved by half a segment: from 10 degrees with 100 added, 1550 / 45
			// rounds to 34, giving 1530 + 22.5 = 1552.5, which lands in segment 2.
			spinEndAng = Mathf.Round((spinStartAng + 360 * 4 + Random.Range(0, 360)) / Arc) * Arc + Arc / 2f;

			Singleton<Scene>.Instance.TimeQuality.Require(RaiseEndTime, 0.0f);
		});
	}

	public void Keep()
	{
		// The first call claims and schedules itself again after 1 s; that second call finds
		// nothing to claim, so it opens the offers tab and plays the accept sound.
		if (Claim())
		{
			Invoke("Keep", 1.0f);
			return;
		}
		
		Singleton<Game>.Instance.GameUI.WorldUI.TAB_Offers.NavigateToSelf();
		Sound_Accept.PlayOrNull();
	}

	public void Intercept(ResourceSet set)
	{
		int landed = GetRouletteItem(false);

		// Delivered resources are animated out from the landed item's effect text, not added
		// straight away.
		Game.ResourceDelivery delivery = new Game.ResourceDelivery(set)
			.MakeAnimated(0.7f)
			.SetSource(Items[landed].TXT_Effect.rectTransform);
		Singleton<Game>.Instance.Deliver(delivery);
	}
}
