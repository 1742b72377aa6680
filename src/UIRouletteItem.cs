/*
 * Shows one roulette segment: SetMaterial gives all three text fields one material and tint, and
 * SetData fills the title, effect, duration and icon from the technology's roulette item picked by
 * the activation's ItemId.
 */
using UnityEngine;

public class UIRouletteItem : MonoBehaviour
{
	public TMPro.TMP_Text TXT_Title;
	public TMPro.TMP_Text TXT_Effect;
	public TMPro.TMP_Text TXT_Duration;
	public UnityEngine.UI.Image IMG_Icon;

	public void SetMaterial(Material material, Color color)
	{
		TXT_Title.fontSharedMaterial = material;
		TXT_Title.color = color;
		
		TXT_Effect.fontSharedMaterial = material;
		TXT_Effect.color = color;
		
		TXT_Duration.fontSharedMaterial = material;
		TXT_Duration.color = color;
	}
	
	public void SetData(TechnologyGame.RouletteActivation activation)
	{
		TechnologyGame tech = Singleton<Game>.Instance.Technology;
		RouletteItem data = tech.RouletteItems[activation.ItemId];

		TXT_Title.text = data.Title;
		TXT_Effect.text = data.Effect;
		// A negative base duration gives no text, and zero also gives an empty string, since
		// SmallConcise shows a unit only when its count is nonzero.
		TXT_Duration.text = data.BaseDuration >= 0.0f
			? UIGame.StringifyTime(System.TimeSpan.FromSeconds(data.BaseDuration), UIGame.TimeFormat.SmallConcise) : string.Empty;
		IMG_Icon.sprite = data.Icon;
	}
}
