/*
 * Tapping this shield toggles the tavern prestige tab: it closes the tab if active, otherwise
 * initialises the tab with this shield and opens it.
 */
using UnityEngine;

public class EShield : Entity
{
	public MeshRenderer Renderer;

	public Material SharedMaterial
	{
		get
		{
			return Renderer.sharedMaterial;
		}
		set
		{
			Renderer.sharedMaterial = value;
		}
	}

	public EShield()
	{
		EnableTapInteract();
	}

	public override bool NotifyTapped(Ray ray)
	{
		UITavPrestige prestigeTab = Singleton<Game>.Instance.GameUI.TavernUI.TAB_Prestige;
		if (prestigeTab.IsActive)
		{
			prestigeTab.SendBack();
		}
		else
		{
			prestigeTab.Initialise(this);
			prestigeTab.NavigateToSelf();
		}
		return true;
	}

	[ContextMenu("Pull")]
	public void Editor_Pull()
	{
		// Editor context-menu helper that fills Renderer from this object's MeshRenderer.
		Renderer = GetComponent<MeshRenderer>();
	}
}
