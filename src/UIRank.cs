/*
 * Builds the rank panel as a stack of level rows, each offering bonus cards. Every frame, Update
 * syncs the rows to the ranking state and animates them. It times the animation from
 * rank.TimeSincePoint: the completed row bounces and fades out, the next rows slide up, and stat
 * and status labels count toward their new values. While rows are still moving, it holds a
 * Scene.Busy token. Awake must run first: it hides the row template and gives each UIRankStat its
 * index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIRank : UITab
{
	public UIRankLine RankLinePrefab;
	public Image IMG_RankGlow;
	public DynamicTextSet DynamicText;
	public Graphic[] ReadyItems;
	public Graphic[] NextRankItems;
	public UIRankStat[] Statistics;
	public Gradient LevelLabelColors;

	public AudioSourceRandomizer Sound_ChooseCard;

	private List<UIRankLine> rankLines = new List<UIRankLine>();
	/// <summary>
	/// Starts as a token built with -1. Update swaps in a Busy(40) token while the layout is moving
	/// and disposes it when motion stops.
	/// </summary>
	private Scene.Busy animBusy = new Scene.Busy(-1);

	public new void Awake()
	{
		// The template row stays inactive. Only clones made through Create are shown.
		RankLinePrefab.gameObject.SetActive(false);

		DynamicText.Initialise();

		for (int i = 0; i < Statistics.Length; i++)
		{
			Statistics[i].Initialise(this, i);
		}

		base.Awake();
	}
	
	public void OnDisable()
	{
		// Releases the busy token so that it cannot outlive the panel.
		animBusy.Dispose();
	}

	private int GetTopLevel() { return rankLines.Count == 0 ? 0 : rankLines[rankLines.Count - 1].Level; }

	new public void Update()
	{
		RankLevel rank = Game.Instance.Rank;
		// A shared scratch list. It is filled below and must be cleared before Update returns (see
		// the Clear call).
		List<int> bonusPointLevels = StaticInstance<List<int>>.Item;

		int currentLevel = rank.CurrentLevel, lastLevel = currentLevel - 1;
		// Walks down to the nearest level below currentLevel that has a chosen bonus, stopping at
		// 0. Example: currentLevel 4, levels 3 and 2 unpicked, level 1 picked gives lastLevel 1.
		for (; lastLevel > 0 && rank.GetBonusId(lastLevel) == -1; lastLevel--)
		{}

		float animPoints = rank.TimeSincePoint;

		for (int i = 0; i < currentLevel; i++)
		{
			// Collects the levels below the current one whose bonus is still unpicked.
			if (rank.GetBonusId(i) == -1)
				bonusPointLevels.Add(i);
		}

		bool isLayoutChanging = false;
		bool isPoint = animPoints < 1f;
		int editIndex = 0;

		// Shows the pending levels, then currentLevel and currentLevel+1. Example: currentLevel 5
		// with levels 2 and 4 unpicked gives the sequence 2, 4, 5, 6.
		int displayItemCount = bonusPointLevels.Count + 2;
		for (int o = 0; o < displayItemCount; o++)
		{
			int level = o < bonusPointLevels.Count ? bonusPointLevels[o] : (currentLevel + o - bonusPointLevels.Count);

			// Destroy obsolete points
			if (!isPoint)
			{
				// Outside a point animation, rows whose level no longer fits the sequence are
				// destroyed. During the animation they are kept, so the completed row can play its
				// select animation.
				while (editIndex < rankLines.Count && rankLines[editIndex].Level != level)
				{
					Destroy(rankLines[editIndex].gameObject);
					rankLines.RemoveAt(editIndex);
				}
			}

			// Fill in the gaps. Work from bottom up
			for (; editIndex < rankLines.Count && rankLines[editIndex].Level != level; editIndex++)
			{}

			// Create new points if necessary
			if (editIndex >= rankLines.Count && level >= 0)
			{
				// Caps the live rows at two, or three while a point animates. The extra row is the
				// outgoing completed one.
				if (rankLines.Count < (isPoint ? 3 : 2))
				{
					UIRankLine line= RankLinePrefab.Create();
					rankLines.Add(line);
					line.Initialise(level);
				}
			}

			editIndex++;
		}

		// Glow for new bonus
		if (IMG_RankGlow != null)
		{
			// Enabled only while animPoints is between 0.1 and 0.8. Alpha eases from 0.3 toward 0
			// and scale from 1.15 toward about 1.5 across that window.
			IMG_RankGlow.enabled = animPoints > 0.1f && animPoints < 0.8f;
			if (IMG_RankGlow.enabled)
			{
				// This *won't* be the new level, it might be the one we've just completed though
				int pickedId = rank.GetBonusId(rankLines[0].Level), pickedIndex = -1;
				for (int i = 0; i < rankLines[0].Bonuses.Length; i++)
				{
					if (rankLines[0].Bonuses[i].BonusId == pickedId)
						pickedIndex = i;
				}

				if (pickedIndex >= 0)
				{
					Transform rt = rankLines[0].Bonuses[pickedIndex].transform;
					IMG_RankGlow.transform.position = rt.position;
					IMG_RankGlow.color = IMG_RankGlow.color.SetA(Easing.PowerOut(0.3f, 0f, 2f, Mathf.InverseLerp(0.1f, 0.8f, animPoints)));
					IMG_RankGlow.transform.localScale = Vector3.one * 1.15f * Easing.PowerOut(1f, 1.3f, 2f, Mathf.InverseLerp(0.1f, 0.8f, animPoints));
				}
			}
		}

		// Animate elements
		for (int i = 0; i < rankLines.Count; i++)
		{
			UIRankLine line = rankLines[i];
			int lineIndex = i;

			bool isCompleted = line.Level < currentLevel;
			RectTransform tr = (RectTransform)line.transform;

			if (isPoint)
				lineIndex--;

			line.gameObject.SetActive(lineIndex < 2);
			if (lineIndex == -1)
			{
				tr.pivot = new Vector2(0.5f, 0.5f);
				if (line.AnimateSelect(animPoints))
					isLayoutChanging = true;
			}
			else if (lineIndex < 2)
			{
				// Each slot starts 0.3 later than the one above, after a one-second wait.
				// Completed levels get no base dim, others 0.6. Example: at animPoints 1.3, slot 0
				// is 0.3 into its slide and slot 1 is just starting.
				if (line.AnimateIn(animPoints - 1f - 0.3f*lineIndex, lineIndex, isCompleted ? 0f : 0.6f))
					isLayoutChanging = true;
				continue;
			}
		}

		// The ready and next-rank items only animate once nothing is pending, starting 1.5 after
		// the point. Otherwise dynTimeIn is 0: the ready items stay fully shown and the next-rank
		// items stay hidden.
		float dynTimeIn = bonusPointLevels.Count == 0 ? (animPoints - 1.5f) : 0f;
		for (int i = 0; i < ReadyItems.Length; i++)
		{ SetOffset(ReadyItems[i], Mathf.InverseLerp(0f, 0.5f, dynTimeIn - i*0.1f), false); }
		for (int i = 0; i < NextRankItems.Length; i++)
		{ SetOffset(NextRankItems[i], Mathf.InverseLerp(0f, 0.5f, dynTimeIn - 0.5f - i*0.1f), true); }

		bonusPointLevels.Clear();

		// Current Status
		{
			DynamicText.SetDynamic("Rank", rank.GetRankName());
			// Shows one extra unspent bonus for the first 0.6 of the animation.
			DynamicText.SetDynamic("Unspent", rank.GetUnspentBonusCount() + (animPoints < 0.6f ? 1 : 0));
			DynamicText.SetDynamic("Level", rank.CurrentLevel);

			for (int i = 0; i < rank.Characters.Length; i++)
			{
				RankCharacter character = rank.Characters[i];
				string infix = "Stat" + (i + 1);

				float bonus = rank.ComputeBonusC(i, -1);
				if (animPoints < 1.3f)
				{
					// Linear interpolation. The base accrued in the current animating level has not yet taken effect.
					bonus = Mathf.Lerp(rank.ComputeBonusC(i, lastLevel), bonus, Easing.PowerOut(0f, 1f, 2f, Mathf.InverseLerp(0.8f, 1.3f, animPoints)));
				}

				// The stat is shown as a percentage, five per bonus point. Example: 3 becomes
				// "15".
				DynamicText.SetDynamic(infix, (5f*bonus).ToString("0"));
				DynamicText.SetDynamic(infix + "N", character.Name);
			}
		}

		// Push changes and animation flag
		DynamicText.Push();

		// Creates or disposes the token only when the moving state flips, so each token is made
		// once per stretch of motion.
		if (isLayoutChanging != animBusy.IsValid)
		{
			if (isLayoutChanging)
				animBusy = new Scene.Busy(40);
			else
				animBusy.Dispose();
		}

		base.Update();
	}

	private void SetOffset(Graphic item, float lerp, bool isIn)
	{
		// Maps lerp through the easing, then shifts incoming items to the range -1..0. The pivot y
		// runs between 0.5 and 1.5 for outgoing items and between -0.5 and 0.5 for incoming ones.
		// Alpha is 1 - |lerp|, and an item is disabled at zero alpha.
		lerp = Easing.PowerInOut(0f, 1f, 2f, lerp);
		if (isIn)
			lerp--;
		item.rectTransform.pivot = new Vector2(0.5f, 0.5f + lerp);
		item.color = item.color.SetA(1f - Mathf.Abs(lerp));
		item.enabled = item.color.a > 0f;
	}

}
