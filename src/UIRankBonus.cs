/*
 * Shows one bonus card in a rank row. Initialise asks the ranking which bonus id fills this slot
 * for the row's level, then fills in the sprite and labels from that bonus's character. SetDim
 * darkens and finally hides the card. A click is passed on to the owning row.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIRankBonus : MonoBehaviour
{
	[NonSerialized]
	public UIRankLine Line;
	[NonSerialized]
	public int BonusId;
	[NonSerialized]
	public RankCharacter Character;

	public Image IMG_Sprite;
	public Text TXT_Name, TXT_Details;

	private Color col_Name, col_Details;

	public void Awake()
	{
		// Caches the original text colours, so that repeated dimming scales from them rather than
		// compounding.
		col_Name = TXT_Name.color;
		col_Details = TXT_Details.color;
	}

	public void Initialise(UIRankLine line, int id)
	{
		var rank = Game.Instance.Rank;

		Line = line;
		BonusId = rank.SelectBonus(Line.Level, id);
		Character = rank.GetCharacter(this.BonusId);

		IMG_Sprite.sprite = Character.Sprite;
		TXT_Name.text = Character.Name;
		TXT_Details.text = "5% " + Character.BonusCue;
	}

	public void Select()
	{
		this.Line.Select(this);
	}

	public void SetDim(float dim)
	{
		// Remaps dim so it grows more slowly. Inputs 0, 0.5 and 1 give 0, 0.675 and 0.9. The card
		// only reaches 1 and hides once the input passes about 1.43.
		dim = 1.35f - 1.35f / (1f + dim*2f);
		var c = Color.Lerp(Color.white, Color.black, dim);
		TXT_Name.color = col_Name * c;
		TXT_Details.color = col_Details * c;
		IMG_Sprite.color = Color.white * (1f - dim);

		bool display = dim < 1f;
		TXT_Name.enabled = display;
		TXT_Details.enabled = display;
		IMG_Sprite.enabled = display;
	}
}
