/*
 * One row of the rank panel, holding the bonus cards for a single level. UIRank creates rows
 * through Create and Initialise, then drives them with AnimateSelect or AnimateIn; each returns
 * true while that row is still moving. Update keeps the selection marker over the picked card and
 * shows the level number. Clicks arrive from cards through Select, which records the pick in the
 * ranking.
 */
using System;
using UnityEngine;

public class UIRankLine : MonoBehaviour, IUIItem<UIRankLine, int>
{
	public const float AnimSel_OutTime = 0.8f;
	public const float AnimSel_Duration = 1f;

	[NonSerialized]
	private UIRank RankUI;

	public UIRankBonus[] Bonuses;
	public DynamicTextSet DynamicText;
	public UnityEngine.UI.Image Selection;
	[NonSerialized]
	public int Level;

	public int Item { get { return Level; } }

	public new void Awake()
	{
		// Finds the panel so that Select can play its card sound.
		RankUI = GetComponentInParent<UIRank>();
		DynamicText.Initialise();
	}

	public void Initialise(int item)
	{
		Level = item;
		for (int i = 0; i < Bonuses.Length; i++)
		{
			// Each card is given its slot index, which it turns into a bonus id for this level.
			Bonuses[i].Initialise(this, i);
		}
	}

	public void Update()
	{
		if (Selection != null)
		{
			var rank = Game.Instance.Rank;
			int id = rank.GetBonusId(Level);
			if (id >= 0)
			{
				// The marker sits on the card that offers the picked bonus id.
				Selection.transform.position = Array.Find(Bonuses, b => b.BonusId == id).transform.position;
				Selection.gameObject.SetActive(true);
			}
			else
			{
				Selection.gameObject.SetActive(false);
			}
		}

		// Displays the level 1-based.
		DynamicText.SetDynamic("Level", (Level + 1).ToString());
		DynamicText.Push();
	}

	public UIRankLine Create() { return this.Instantiate(transform.parent, true); }

	public void Select(UIRankBonus item)
	{
		var rank = Game.Instance.Rank;
		// Only completed levels, those below CurrentLevel, accept a pick.
		if (Level >= rank.CurrentLevel)
			return;

		rank.SelectBonusId(Level, item.BonusId);
		RankUI.Sound_ChooseCard.PlayOrNull();
	}

	public bool AnimateSelect(float atime)
	{
		var isActive = false;
		var rank = Game.Instance.Rank;
		int selectedId = rank.GetBonusId(Level);

		for (int i = 0; i < Bonuses.Length; i++)
		{
			RectTransform tr = (RectTransform)Bonuses[i].transform;
			tr.pivot = new Vector2(0.5f, 0.5f);
			
			// The picked card bounces during the first 0.3. From 0.8 to 1.0 it dims and grows up
			// to 1.2. The other cards dim between 0.2 and 0.6. Nothing is reported active after
			// 1.0.
			if (Bonuses[i].BonusId == selectedId)
			{
				float dim = Mathf.InverseLerp(AnimSel_OutTime, AnimSel_Duration, atime);
				Bonuses[i].SetDim(dim);
				tr.localScale = Vector3.one * Easing.Bounce(1f, 1.15f, Mathf.InverseLerp(0f, 0.3f, atime)) * Easing.PowerIn(1f, 1.2f, 2f, dim);
				if (dim < 1f)
					isActive = true;
			}
			else
			{
				Bonuses[i].SetDim(Mathf.InverseLerp(0.2f, 0.6f, atime));
				tr.localScale = Vector3.one;
				if (atime < 0.6f)
					isActive = true;
			}
		}

		return isActive;
	}

	/// <summary>
	/// Slides each card in from one row below, 0.1 s apart, over 0.5 s; lineIndex pushes lower rows
	/// further down and dims them more.
	/// </summary>
	public bool AnimateIn(float atime, int lineIndex, float dim)
	{
		bool isActive = false;
		for (int i = 0; i < Bonuses.Length; i++)
		{
			RectTransform tr = (RectTransform)Bonuses[i].transform;
			// timeIn runs from 1 down to 0, so the pivot offset settles at 1.2 × lineIndex. The
			// row counts as moving until every card's timeIn reaches zero.
			float timeIn = Easing.PowerInOut(1f, 0f, 2f, Mathf.InverseLerp(0f, 0.5f, atime - i*0.1f));
			tr.pivot = new Vector2(0.5f, 0.5f - 1.2f*(lineIndex + timeIn));

			// Adds half of (timeIn + lineIndex) to the base dim. Example: a settled slot-1 row
			// with base 0.6 gets 1.1.
			Bonuses[i].SetDim(dim + Mathf.Lerp(0f, 1f, (timeIn + lineIndex) * 0.5f));

			if (timeIn > float.Epsilon)
				isActive = true;
		}

		return isActive;
	}
}
