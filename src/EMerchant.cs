/*
 * Tapping the merchant toggles the offers tab and plays a tap sound; the tap is ignored while that
 * tab is unavailable.
 */
using UnityEngine;

public class EMerchant : Entity
{
	public AudioSourceRandomizer Sound_Tap;

	public EMerchant()
	{
		EnableTapInteract();
	}

	public override bool NotifyTapped(Ray ray)
	{
		if (!Game.WorldUI.TAB_Offers.IsAvailable) {
			return false;
		}

		Game.WorldUI.TAB_Offers.ToggleSelf();
		AudioSourceRandomizerExt.PlayOrNull(Sound_Tap);
		return base.NotifyTapped(ray);
	}
}
