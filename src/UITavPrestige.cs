/*
 * A tavern tab that frames a chosen shield with its own camera. Call Initialise before Activate:
 * it stores the shield's index in the tavern's list. Activate then places the camera and adds it
 * as an override, and Deactivate removes it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITavPrestige : UITab
{
	[NonSerialized]
	public UITavern TavernUI;

	public DynamicTextSet DynamicText;
	public Camera ShieldCamera;

	private int SelectedItem;

	public void Initialise(EShield shield)
	{
		// The index is looked up again on Activate, so only the shield's position in the list is
		// kept.
		SelectedItem = Game.Instance.Tavern.Tavern.Shields.IndexOf(shield);
	}

	public new void Awake()
	{
		base.Awake();
		DynamicText.Initialise();
		TavernUI = GetComponentInParent<UITavern>();
	}

	public new void Update()
	{
		base.Update();
		DynamicText.SetDynamic("PCount", Game.Instance.Stats.PrestigeCount);
		DynamicText.Push();
	}

	public override void Activate()
	{
		var game = Game.Instance;
		var tavern = game.Tavern;

		var shield = tavern.Tavern.Shields[SelectedItem];

		// Puts the camera 4 units behind the shield along the camera's own forward axis.
		ShieldCamera.transform.position = shield.transform.position + ShieldCamera.transform.forward * -4f;
		
		base.Activate();
		TavernUI.Tavern.CameraOverrides.Add(ShieldCamera);
	}

	public override void Deactivate()
	{
		TavernUI.Tavern.CameraOverrides.Remove(ShieldCamera);
		base.Deactivate();
	}
}
