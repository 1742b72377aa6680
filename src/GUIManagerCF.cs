/*
 * Adjusts a CanvasScaler's reference resolution to the screen's DPI and handles the back action.
 * Awake stores the scaler's authored resolution once, and Update rebuilds its target from that
 * stored value each frame, so adjustments never compound. SendBack lets the base class handle the
 * press first. Otherwise a second press within 0.4 seconds minimises the scene, and a single press
 * toggles the menu page.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GUIManagerCF : GUIManager
{
	public void Awake()
	{
		base.Awake();
		if (this.Scaler != null)
		{
			this.scalerRes = this.Scaler.referenceResolution;
		}
	}

	public void Update()
	{
		base.Update();
		float dpi = Screen.dpi;
		if (this.Scaler != null && dpi > 0f)
		{
			Vector2 resolution = this.scalerRes;
			if (this.EnableDPIScaling)
			{
				// Screen size is normalised to 320 dpi and blended halfway with the authored
				// resolution. At 160 dpi the scale is 2, so a 1920x1080 screen gives 3840x2160;
				// halfway from a 1280x720 reference that yields 2560x1440.
				float dpiScale = 320f / dpi;
				Vector2 screenResolution = new Vector2(Mathf.Max(resolution.x, Screen.width * dpiScale), Mathf.Max(resolution.y, Screen.height * dpiScale));
				resolution = Vector2.Lerp(resolution, screenResolution, 0.5f);
				if (Mathf.Abs(resolution.x - this.scalerRes.x) < 20f)
				{
					resolution.x = this.scalerRes.x;
				}
				if (Mathf.Abs(resolution.y - this.scalerRes.y) < 20f)
				{
					resolution.y = this.scalerRes.y;
				}
			}
			if (this.Scaler.referenceResolution != resolution)
			{
				for (int i = 0; i < this.GO_EnableIfScaled.Length; i++)
				{
					// A width snapped back to the authored value fails the half-pixel margin, so
					// these objects stay off.
					this.GO_EnableIfScaled[i].SetActive(resolution.x > this.scalerRes.x + 0.5f);
				}
				for (int j = 0; j < this.EnableIfScaled.Length; j++)
				{
					EnableIfScaledData entry = this.EnableIfScaled[j];
					for (int k = 0; k < entry.Objects.Length; k++)
					{
						entry.Objects[k].SetActive(resolution.x > entry.ReferenceWidth + 0.5f);
					}
				}
				this.Scaler.referenceResolution = resolution;
			}
		}
	}

	public override bool SendBack()
	{
		if (base.SendBack())
		{
			return true;
		}
		// lastMinimiseBackTime starts at -1, so the first press can never count as a double press.
		if (Time.time - this.lastMinimiseBackTime < 0.4f)
		{
			Scene.TryMinimise();
			if (this.MenuUI != null)
			{
				this.MenuUI.SendBack();
			}
			return true;
		}
		this.lastMinimiseBackTime = Time.time;
		if (this.MenuUI != null)
		{
			this.MenuUI.ToggleSelf();
			return true;
		}
		return false;
	}

	public UIPage MenuUI;

	public CanvasScaler Scaler;

	private Vector2 scalerRes;

	public bool EnableDPIScaling = true;

	public GameObject[] GO_EnableIfScaled;

	public GUIManagerCF.EnableIfScaledData[] EnableIfScaled;

	private float lastMinimiseBackTime = -1f;

	[Serializable]
	public struct EnableIfScaledData
	{
		public GameObject[] Objects;

		public float ReferenceWidth;
	}
}
