/*
 * Shows one character's stat line in the rank panel, with its name, bonus cue, bonus count and
 * percentage. Initialise fills in the fixed labels once. Update recomputes the values every frame,
 * and only the stat whose index equals the most recently chosen bonus id animates. That stat eases
 * its percentage up, holds the old count briefly, and flashes colour and scale.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIRankStat : MonoBehaviour
{
	[NonSerialized]
	public UIRank RankUI;
	[NonSerialized]
	public int Index;

	public DynamicTextSet DynamicText;

	public void Initialise(UIRank rankUI, int index)
	{
		var rank = Game.Instance.Rank;
		
		RankUI = rankUI;
		Index = index;

		DynamicText.Initialise();

		RankCharacter character = rank.Characters[Index];
		DynamicText.SetDynamic("Name", character.Name);
		DynamicText.SetDynamic("Bonus", character.BonusCue);
	}

	public void Update()
	{
		var rank = Game.Instance.Rank;
		int currentLevel = rank.CurrentLevel, lastLevel = currentLevel - 1;
		// Same walk as in UIRank: the nearest level below the current one with a chosen bonus.
		// When CurrentLevel is 0, lastLevel is -1 and lastBonus becomes -1.
		for (; lastLevel > 0 && rank.GetBonusId(lastLevel) == -1; lastLevel--) { }
		int lastBonus = lastLevel < 0 ? -1 : rank.GetBonusId(lastLevel);

		int bonus = rank.ComputeBonusC(Index, -1);
		float anibonus = bonus;

		Color col = Color.black;
		float dscale = 1f;

		if (lastBonus == Index)
		{
			float animatingLevelTime = rank.TimeSincePoint;
			if (animatingLevelTime < 1.3f)
			{
				// Linear interpolation. The base accrued in the current animating level has not yet taken effect.
				int lastBonusC = rank.ComputeBonusC(Index, lastLevel);
				anibonus = Mathf.Lerp(lastBonusC, anibonus, Easing.PowerOut(0f, 1f, 2f, Mathf.InverseLerp(0.75f, 1f, animatingLevelTime)));
				// The count holds its old value until 0.77, just after the percentage starts
				// easing at 0.75.
				if (animatingLevelTime < 0.77f)
					bonus = lastBonusC;
			}

			if (animatingLevelTime > 0.75f && animatingLevelTime < 2f)
			{
				float intolerp = Mathf.InverseLerp(0.75f, 0.8f, animatingLevelTime);
				float outlerp = Mathf.InverseLerp(0.8f, 2f, animatingLevelTime);
				// The colour fades in from black over 0.75 to 0.8, then follows the gradient up to
				// 2.
				col = Color.Lerp(col, RankUI.LevelLabelColors.Evaluate(outlerp), intolerp);
				// The scale starts near 1/0.8 = 1.25 and eases back to 1.
				dscale = Mathf.Lerp(dscale, 1f / Easing.PowerOut(0.8f, 1f, 3f, outlerp), intolerp);
			}
		}

		DynamicText bonusC = DynamicText.GetDynamic("ValueC");
		DynamicText bonusP = DynamicText.GetDynamic("ValuePerc");

		bonusP.SetValue((5f*anibonus).ToString("0"));
		bonusC.SetValue(bonus.ToString());
		bonusP.SetColor(col);
		bonusP.SetScale(Vector3.one * dscale);

		// Push through
		DynamicText.Push();
	}
}
