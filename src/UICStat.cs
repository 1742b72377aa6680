/*
 * A laboratory stat tile: UITAlchemy highlights it through SetSelected and writes its value text
 * directly.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using System;

public class UICStat : MonoBehaviour
{
	[NonSerialized] public UITAlchemy Alchemy;
	public Text TXT_Title;
	public TMP_Text Text;
	public Image IMG_Background;
	public Sprite SPR_BGNormal;
	public Sprite SPR_BGSelected;
	private Color txtColor;

	public void Initialise(UITAlchemy alchemy)
	{
		Alchemy = alchemy;
		// Cached here, so Initialise must run before SetSelected, which blends halfway from this
		// colour toward white.
		txtColor = TXT_Title.color;
	}

	public void SetSelected(bool selected)
	{
		IMG_Background.sprite = selected ? SPR_BGSelected : SPR_BGNormal;
		TXT_Title.color = selected ? Color.Lerp(txtColor, Color.white, 0.5f) : txtColor;
	}
}
