/*
 * Animates one message icon in a UIMessages column, which clones it from a template and routes
 * Open clicks to the item's OnOpen.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIMessageItem : MonoBehaviour, IUIItem<UIMessageItem, MessageItem>
{
	public MessageItem Item { get; private set; }
	[NonSerialized]
	public UIMessages MessagesUI;
	public Image IMG_Glow;
	public Image IMG_Icon;
	public Gradient GlowGradient;
	private float startingAlpha;

	public void Awake()
	{
		MessagesUI = GetComponentInParent<UIMessages>();
		startingAlpha = IMG_Glow.color.a;
	}

	public UIMessageItem Create()
	{
		return UnityExt.Instantiate(this, transform.parent);
	}

	public void Initialise(MessageItem item)
	{
		Item = item;
		IMG_Icon.sprite = item.Icon;
	}

	public void Open()
	{
		MessagesUI.Open(this);
	}

	public void LateUpdate()
	{
		var barCycle = 6f;
		// Offsets each icon's six-second cycle by 0.3 s per list position, so stacked icons shake
		// in turn. The 0.001^animT factor leaves a thousandth of the swing after one second.
		var animT = (Time.time - MessagesUI.GetIndex(this) * 0.3f) % barCycle;
		var shake = Mathf.Sin(animT * barCycle * 4f) * Mathf.Pow(0.001f, animT);
		IMG_Icon.transform.localRotation = Quaternion.AngleAxis(15f * shake, Vector3.forward);

		var glowT = Mathf.Repeat(animT / 2f, 1f);
		var glowCol = GlowGradient.Evaluate(glowT);
		IMG_Glow.color = glowCol.SetA(1f);
		// The glow gradient loops every two seconds, and its alpha sets the glow's scale while the
		// colour is drawn opaque.
		IMG_Glow.transform.localScale = Vector3.one * glowCol.a;
	}
}
