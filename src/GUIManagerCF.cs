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
		// Screen.dpi is 0 when it is unknown, and DPI scaling is skipped then.
		float dpi = Screen.dpi;
		if (this.Scaler != null && dpi > 0f)
		{
			Vector2 b = this.scalerRes;
			if (this.EnableDPIScaling)
			{
				// Grows the reference resolution toward the screen size in 320-dpi units, halfway,
				// and never below the authored value. For example, at 640 dpi on a 2000-pixel-wide
				// screen the target is 1000, which lies halfway between the authored width and the
				// screen's.
				float num = 320f / dpi;
				Vector2 b2 = new Vector2(Mathf.Max(b.x, (float)Screen.width * num), Mathf.Max(b.y, (float)Screen.height * num));
				b = Vector2.Lerp(b, b2, 0.5f);
				// Differences under 20 units snap back to the authored value, so small differences
				// don't rescale the UI.
				if (Mathf.Abs(b.x - this.scalerRes.x) < 20f)
				{
					b.x = this.scalerRes.x;
				}
				if (Mathf.Abs(b.y - this.scalerRes.y) < 20f)
				{
					b.y = this.scalerRes.y;
				}
			}
			if (this.Scaler.referenceResolution != b)
			{
				// Toggles are re-evaluated only when the resolution changes, each against its own
				// width threshold.
				for (int i = 0; i < this.GO_EnableIfScaled.Length; i++)
				{
					GameObject gameObject = this.GO_EnableIfScaled[i];
					gameObject.SetActive(b.x > this.scalerRes.x + 0.5f);
				}
				for (int j = 0; j < this.EnableIfScaled.Length; j++)
				{
					GUIManagerCF.EnableIfScaledData enableIfScaledData = this.EnableIfScaled[j];
					for (int k = 0; k < enableIfScaledData.Objects.Length; k++)
					{
						GameObject gameObject2 = enableIfScaledData.Objects[k];
						gameObject2.SetActive(b.x > enableIfScaledData.ReferenceWidth + 0.5f);
					}
				}
				this.Scaler.referenceResolution = b;
			}
		}
	}

	public override bool SendBack()
	{
		if (base.SendBack())
		{
			return true;
		}
		// A second back press within 0.4 s minimises the app. A single press toggles the menu.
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
