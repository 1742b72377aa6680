/*
 * Runs the alchemy tab. The player picks a mode and pays its Premium price, then BeginLevel rolls
 * a value that lands in one of three bands sized by the mode's chances and applies the matching
 * laboratory upgrade. For ProgressComplete seconds after a roll, Update animates the slider
 * filling to the rolled value, with reward states and sounds. Otherwise it refreshes the chance
 * markers, reward layout, button prices, stats and texts, blending between the previous and
 * current snapshots taken by NotifyModeChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class UITAlchemy : UITab
{
	public UIWorld GameUI;
	public DynamicTextSet DynamicText;
	public MaskableGraphic TXT_Costs;
	public UICModeBtn[] ModeButtons;
	public UICReward[] Rewards;
	public UICStat[] Stats;
	public Slider SLD_Progress;
	public Text[] TXT_Chances;
	public Image[] IMG_Chances;
	public AudioSourceRandomizer[] TickSounds;
	public AudioSourceRandomizer[] ResultSounds;
	public AudioSourceRandomizer Sound_ModeSelect;
	public AudioSourceRandomizer Sound_ModeSelectInvalid;
	public AnimationCurve[] FillCurves;

	/// <summary>
	/// Each entry is indexed by mode id. Chances_1[m] is the chance of result 0, Chances_2[m] the
	/// chance of result 2, and result 1 takes the rest. For mode 0 that is 0.3 / 0.6 / 0.1.
	/// </summary>
	public static readonly float[] Chances_1 = new float[] { 0.3f, 0.15f, 0f };
	public static readonly float[] Chances_2 = new float[] { 0.10f, 0.15f, 0.4f };

	/// <summary>
	/// Roll timeline in seconds after levelTime: the bar fills between ProgressBegin and
	/// ProgressEnd, the winner pulses until ProgressComplete, and BeginLevel stays locked until
	/// then.
	/// </summary>
	private const float ProgressBegin = 0.2f;
	private const float ProgressEnd = 2.2f;
	private const float ProgressComplete = 4.2f;

	[NonSerialized] public int ModeId = -1;
	/// <summary>
	/// These start values put levelTime far in the past, so Update opens in the idle phase.
	/// </summary>
	private float levelValue = -10f;
	private int levelIndex = -1;
	private float levelTime = -10f;

	private ModeData previous, current;
	private float modeChangeTime;

	[Serializable] public struct MatColor
	{
		public Material Material;
		public Color Color;
		/// <summary>
		/// The material switches abruptly at amount 0.5 while the colour blends, so partial amounts
		/// give a mixed look.
		/// </summary>
		public void Apply(TMP_Text text, float amount = 1f) // NOTE: Does not like lerping.
		{
			if (amount > 0.5f)
				text.fontSharedMaterial = Material;
			text.color = Color.Lerp(text.color, Color, amount);
		}
		public static readonly MatColor Default = new MatColor() { Color = Color.white };
	}
	public struct ModeData
	{
		public int ModeId;
		public int Level;
		public float TotalBuffs;
		public float Chance1;
		public float Chance2;
	}
	public MatColor ModeMaterial_Selected = MatColor.Default;
	public MatColor ModeMaterial_UnSelected = MatColor.Default;
	public MatColor StatMaterial_Selected = MatColor.Default;
	public MatColor StatMaterial_Positive = MatColor.Default;
	public MatColor StatMaterial_Neutral = MatColor.Default;
	public MatColor StatMaterial_Negative = MatColor.Default;

	public Game Game => GameUI.Game;
	public float TimeSinceLevel => Time.time - levelTime;
	public float TimeSinceModeChange => Time.time - modeChangeTime;

	public void Awake()
	{
		DynamicText.Initialise();

		base.Awake();

		for (var i = 0; i < ModeButtons.Length; i++)
			ModeButtons[i].Initialise(this, i);
		for (var i = 0; i < Stats.Length; i++)
			Stats[i].Initialise(this);

		// Walks down from the last mode to the first one with a positive price, falling back to
		// mode 0.
		var mode = ModeButtons.Length - 1;
		for (; mode > 0; mode--)
		{
			if (GetUpgradeCost(mode) > 0)
				break;
		}

		SetMode(mode);

		// Moving the change time back skips the 0.3 s blend from the empty previous snapshot.
		modeChangeTime = -100f;
	}
	/// <summary>
	/// ModeId must index the three-entry chance arrays.
	/// </summary>
	public ModeData GetModeData()
	{
		var totalBuffs = Singleton<Game>.Instance.Technology.Laboratory.Total;
		return new ModeData()
		{
			ModeId = ModeId,
			Level = Singleton<Game>.Instance.Technology.Laboratory.Level,
			TotalBuffs = totalBuffs,
			Chance1 = Chances_1[ModeId],
			Chance2 = Chances_2[ModeId],
		};
	}

	public void Update()
	{
		base.Update();

		var technology = Singleton<Game>.Instance.Technology;
		var dur = TimeSinceLevel;
		var currMode = current;

		if (TimeSinceLevel > ProgressComplete)
		{
			var visT = Easing.PowerInOut(0f, 1f, 3f, UnityEngine.Mathf.InverseLerp(0f, 0.3f, TimeSinceModeChange));
			var chance1_value = Mathf.Lerp(previous.Chance1, current.Chance1, visT);
			var chance2_value = Mathf.Lerp(previous.Chance2, current.Chance2, visT);
			// A band's visibility is 1 when its chance is positive and blends across a mode
			// change, so a band that appears or vanishes scales in or out.
			var chance1_vis = Mathf.Lerp(previous.Chance1 > 0f ? 1 : 0, current.Chance1 > 0f ? 1 : 0, visT);
			var chance2_vis = Mathf.Lerp(previous.Chance2 > 0f ? 1 : 0, current.Chance2 > 0f ? 1 : 0, visT);

			SetAnchorChance(IMG_Chances[0].rectTransform, chance1_value, chance1_vis);
			SetAnchorChance(IMG_Chances[1].rectTransform, 1 - chance2_value, chance2_vis);
			SetChanceText(TXT_Chances[0], chance1_value);
			SetChanceText(TXT_Chances[1], 1 - chance1_value - chance2_value);
			SetChanceText(TXT_Chances[2], chance2_value);
			SetAnchorMin(TXT_Chances[0].rectTransform, Mathf.Min(0f, chance1_value - 0.07f));
			SetAnchorMax(TXT_Chances[0].rectTransform, chance1_value);
			SetAnchorMin(TXT_Chances[1].rectTransform, chance1_value);
			SetAnchorMax(TXT_Chances[1].rectTransform, 1f - chance2_value);
			SetAnchorMin(TXT_Chances[2].rectTransform, 1f - chance2_value);
			SetAnchorMax(TXT_Chances[2].rectTransform, Mathf.Max(1f, 1f - chance2_value + 0.07f));

			// Only the outer rewards hide here; Rewards[1] is never hidden.
			Rewards[0].SetVisible(chance1_vis);
			Rewards[2].SetVisible(chance2_vis);
			var totalVisible = 0f;
			for (var i = 0; i < Rewards.Length; i++)
			{
				var vis = Rewards[i].Visibility;
				totalVisible += vis;
			}

			var visible = 0f;
			// Width is 400 with two rewards visible and 320 with three, and each reward is centred
			// by the visibility summed before it. With three visible, pos is 1.5, 0.5 and -0.5,
			// giving offsets -480..-160, -160..160 and 160..480. With reward 0 hidden, rewards 1
			// and 2 land at -450..-50 and 50..450.
			var width = Mathf.Lerp(400f, 320f, UnityEngine.Mathf.InverseLerp(2, 3, totalVisible));
			for (var i = 0; i < Rewards.Length; i++)
			{
				var rwd = Rewards[i];
				var rt = (RectTransform)rwd.transform;
				var vis = Rewards[i].Visibility;
				var pos = totalVisible / 2f - visible;
				pos = (pos - 0.5f) * 5f / (2f + totalVisible) + .5f;
				rt.offsetMin = rt.offsetMin.OX(width * (0f - 0.5f - (pos - 0.5f)));
				rt.offsetMax = rt.offsetMax.OX(width * (0f + 0.5f - (pos - 0.5f)));
				visible += vis;
				rt.localScale = Vector3.one * (vis >= 1f ? 1f : Easing.PowerOut(0.5f, 1f, 2f, vis));
			}

			for (var i = 0; i < ModeButtons.Length; i++)
			{
				var btn = ModeButtons[i];
				var cost = GetUpgradeCost(i);
				// A mode priced the same as the next gets ResourceSet.Zero instead of a price. At
				// level 0 with a cost factor of 1 all three modes cost 1, so only the last keeps
				// its price.
				if (i + 1 < ModeButtons.Length)
				{
					var next = GetUpgradeCost(i + 1);
					if (next == cost)
						cost = 0;
				}
				btn.SetCost(cost > 0 ? new ResourceSet(Currency.Premium, cost) : ResourceSet.Zero);
			}
			for (var i = 0; i < Rewards.Length; i++)
			{
				var rwd = Rewards[i];
				rwd.SetState(UICReward.States.Normal);
			}
			for (var i = 0; i < Stats.Length; i++)
			{
				var stat = Stats[i];
				var item = technology.Laboratory.Items[i];
				// The stat at Level % 3 is highlighted and named as the reward. The others are
				// coloured by whether their factor is below, above or at 1.
				var selected = i == currMode.Level % 3;
				stat.SetSelected(selected);
				var mat = (selected ? StatMaterial_Selected :
					(item.Factor < 1f ? StatMaterial_Negative :
					(item.Factor > 1f ? StatMaterial_Positive :
					StatMaterial_Neutral)));
				mat.Apply(stat.Text);
				// A factor of 1.25 reads "+25%" and 0.9 reads "-10%".
				stat.Text.text = StringifyPercentage(item.Factor, true) + "%";
			}

			var modeCost = GetUpgradeCost(ModeId);
			var rcost = new ResourceSet(Currency.Premium, modeCost);
			var item0 = technology.Laboratory.Items[currMode.Level % 3];
			var pow = Game.Technology.State.AlchemyPower;
			DynamicText.SetDynamic("Bon0", StringifyPercentage(technology.Laboratory_GetUpgradePercentage(0)));
			DynamicText.SetDynamic("Bon1", StringifyPercentage(technology.Laboratory_GetUpgradePercentage(1)));
			DynamicText.SetDynamic("Bon2", StringifyPercentage(technology.Laboratory_GetUpgradePercentage(2)));
			DynamicText.SetDynamic("Rwd", item0.Name);
			DynamicText.SetDynamic("MeltCue", Game.CanAfford(rcost) ? "Melt Gems" :
				"Need " + UIGame.StringifyValue(rcost.Amount) + (rcost.Amount <= 1 ? " Gem" : " Gems"));
			SLD_Progress.value = Easing.PowerEase(SLD_Progress.value, 0f, 2f, Time.deltaTime * 5);
		}
		else
		{
			var prog = Mathf.InverseLerp(ProgressBegin, ProgressEnd, TimeSinceLevel);
			// Picks a pseudo-random 0 to 3 from the roll to vary the fill's ease exponent from 1.3
			// to 2.5. For example, 0.5 gives 0.5 * 1.5 * 1000 = 750, so 2 and an exponent of 2.1.
			var fillSel = Mathf.RoundToInt(levelValue * (levelValue + 1) * 1000f) % 4;

			var prevValue = SLD_Progress.value;
			SLD_Progress.value = Easing.PowerOut(0f, levelValue, 1.3f + fillSel * 0.4f, prog);
			var currValue = SLD_Progress.value;

			var chance1 = current.Chance1;
			var chance2 = 1f - current.Chance2; // Because we fill towards 1f not 0f.

			for (var i = 0; i < Rewards.Length; i++)
			{
				var rwd = Rewards[i];
				// Bands are [0, chance1], [chance1, 1 - chance2] and [1 - chance2, 1], matching
				// how BeginLevel maps the roll to levelIndex.
				var min = (i == 0) ? 0f : (i == 1 ? chance1 : chance2);
				var max = (i == 0) ? chance1 : (i == 1 ? chance2 : 1f);

				// After ProgressEnd the winning reward settles. Until then a reward is disabled
				// once the bar passes its band and hovering while the bar is inside it.
				var state = TimeSinceLevel > ProgressEnd && levelIndex == i ? UICReward.States.Settled :
					currValue > max ? UICReward.States.Disabled :
					currValue > min && currValue < max ? UICReward.States.Hovering :
					UICReward.States.Normal;

				rwd.SetState(state);
			}

			// Ticks play on the frame the bar crosses a boundary of a band that exists in this
			// mode. The result sound plays when the bar reaches the rolled value.
			if (current.Chance1 > 0 && prevValue <= chance1 && currValue > chance1)
				TickSounds[0].PlayOrNull();
			if (current.Chance2 > 0 && prevValue <= chance2 && currValue > chance2)
				TickSounds[1].PlayOrNull();
			if (prevValue < levelValue && currValue >= levelValue)
				ResultSounds[levelIndex].PlayOrNull();
		}

		DynamicText.Push();
	}

	string StringifyPercentage(float perc, bool makeMod = false)
	{
		// makeMod turns a factor into a change, so 1.05 prints "+5" and 1 prints "+0".
		if (makeMod) perc--;
		return (perc < 0f ? "" : "+") + (perc * 100f).ToString("0.#");
	}

	void SetAnchorMin(RectTransform rt, float anchor) => rt.anchorMin = rt.anchorMin.OX(anchor);
	void SetAnchorMax(RectTransform rt, float anchor) => rt.anchorMax = rt.anchorMax.OX(anchor);
	public void SetAnchorChance(RectTransform rt, float anchorX, float vis)
	{
		rt.anchorMin = rt.anchorMin.OX(anchorX);
		rt.anchorMax = rt.anchorMax.OX(anchorX);
		rt.localScale = Vector3.one * vis;
		// Markers at either end of the bar are hidden, such as the left marker in mode 2, where
		// chance1 is 0.
		rt.gameObject.SetActive(anchorX > 0 && anchorX < 1);
	}
	public void SetChanceText(Text text, float chance)
	{
		text.text = (chance * 100f).ToString("0") + "%";
		// Chances below 1% hide their label.
		text.gameObject.SetActive(chance >= 0.01f);
	}

	public void SelectMode(UICModeBtn btn)
	{
		// The mode is selected either way; only the sound reflects whether it is affordable.
		SetMode(Array.IndexOf(ModeButtons, btn));
		if (Game.CanAfford(new ResourceSet(Currency.Premium, GetUpgradeCost(ModeId))))
			Sound_ModeSelect.PlayOrNull();
		else
			Sound_ModeSelectInvalid.PlayOrNull();

	}
	public void SetMode(int modeId)
	{
		if (ModeId == modeId)
			return;

		ModeId = modeId;
		for (var i = 0; i < ModeButtons.Length; i++)
			(ModeId == i ? ModeMaterial_Selected : ModeMaterial_UnSelected).Apply(ModeButtons[i].Text);

		NotifyModeChanged();
	}

	public void BeginLevel()
	{
		// Ignored until the previous roll's display has finished.
		if (TimeSinceLevel < ProgressComplete)
			return;

		var technology = Game.Technology;
		var data = GetModeData();

		var cost = GetUpgradeCost(data.ModeId);

		// A failed payment leaves all roll state untouched.
		if (!Game.Consume(new ResourceSet(Currency.Premium, cost)))
			return;

		levelTime = Time.time;
		levelValue = UnityEngine.Random.value;
		// In mode 0, a roll of 0.25 gives 0, 0.5 gives 1 and 0.95 gives 2. In mode 2, where
		// chance1 is 0, result 0 cannot occur.
		levelIndex = levelValue < data.Chance1 ? 0 : levelValue < 1 - data.Chance2 ? 1 : 2;

		var perc = technology.Laboratory_GetUpgradePercentage(levelIndex);
		var id = technology.Laboratory_GetUpgradeId(); // Could use perc-searching instead of rolling and id-seaerching, but meh

		// Logged before the upgrade, so it records the level the roll was made at.
		Game.AnalyticEvent("alchemy", new Dictionary<string, object> { { "mode", data.ModeId }, { "level", technology.Laboratory.Level }, { "item", id }, { "perc", perc } });
		technology.Laboratory_LevelUpgrade(-1, perc);
		// Re-snapshots so the idle display shows the new level's stat and buffs.
		NotifyModeChanged();
	}
	private void NotifyModeChanged()
	{
		previous = current;
		current = GetModeData();
		modeChangeTime = Time.time;
	}

	public int GetLevel() => Game.Technology.Laboratory.Level;
	public int GetUpgradeItemId() => Game.Technology.Laboratory_GetUpgradeId();
	int GetUpgradeCost(int mode, int level = -1)
	{
		if (level == -1)
			level = GetLevel();
		// The price grows linearly with level, times 2.3 for mode 1 and a further 2.25 for mode 2,
		// then by the cost factor, floored and kept at least 1. At level 4 with factor 1 that is
		// 1, 4 and 10.
		var cost = (level + 0.5f) / 2.3f;
		if (mode >= 1) cost *= 2.3f;
		if (mode >= 2) cost *= 2.25f;
		return Mathf.Max(1, Mathf.FloorToInt(cost * Game.Technology.State.PremiumCostFactor));
	}

	public void ShowStatDescription(int id)
	{
		var item = Game.Technology.Laboratory.Items[id];
		// The description gets the factor as a percentage change, so 1.2 gives 20.
		Game.ShowMessage("Bonus " + item.Name, TechItem.SetValue(item.Description, new TechItem.ValueData()
		{
			Value = 100 * (item.Factor - 1)
		}));
	}
}
