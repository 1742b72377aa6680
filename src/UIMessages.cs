/*
 * Keeps a newest-first list of message entries and gives each one an icon, stacked downward 150
 * units per fully grown slot. In LateUpdate an entry creates or keeps an active icon only while
 * fewer than three earlier entries hold icons. Each icon's slot height and scale ease from
 * ActivateTime, so an entry that loses its slot shrinks, and its icon is destroyed half a second
 * later. Entries disabled by RemoveMessage or by a failing IsValid check stay in the list until
 * their icon is gone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class MessageItem
{
	public Action<UIMessages.Instance> OnOpen;
	public Func<UIMessages.Instance, bool> IsValid;
	public Sprite Icon;
}

public class UIMessages : MonoBehaviour
{
	public UIMessageItem ItemPrefab;
	public List<Instance> Instances = new List<Instance>();

	public class Instance
	{
		public MessageItem Item;
		public UIMessageItem ItemUI;
		public bool IsEnabled;
		public bool IsActive;
		public float ActivateTime;
	}

	public void Awake()
	{
		ItemPrefab.gameObject.SetActive(false);
	}

	public void ShowMessage(MessageItem item)
	{
		Instances.Insert(0, new Instance()
		{
			Item = item,
			ItemUI = null,
			IsEnabled = true,
			IsActive = false,
			ActivateTime = -1f,
		});
	}

	public void LateUpdate()
	{
		var baseShift = 0f;
		var activeItems = 0;
		for (var i = 0; i < Instances.Count; i++)
		{
			var instance = Instances[i];

			if (instance.IsEnabled == false && instance.ItemUI == null)
			{
				// Decrementing i keeps the loop on the entry that slides into this index.
				Instances.RemoveAt(i--);
				continue;
			}

			var item = instance.Item;
			if (item.IsValid != null && item.IsValid(instance) == false)
				RemoveMessage(instance);

			var ui = instance.ItemUI;

			// activeItems counts earlier entries that still hold an icon, fading ones included. A
			// new message at the front therefore pushes the third older icon out.
			var active = instance.IsEnabled && activeItems < 3;
			if (active)
			{
				if (ui == null)
				{
					ui = ItemPrefab.Create();
					ui.Initialise(instance.Item);
					instance.ItemUI = ui;
					instance.IsActive = true;
					instance.ActivateTime = Time.time;
				}
				else if (!instance.IsActive)
				{
					// An icon pushed out by newer messages that regains a slot before it is
					// destroyed grows back.
					instance.IsActive = true;
					instance.ActivateTime = Time.time;
				}
			}
			else
			{
				if (instance.IsActive)
				{
					instance.IsActive = false;
					instance.ActivateTime = Time.time;
				}
				// After 0.5 s the slot height has eased to zero, so destroying the icon then
				// causes no jump.
				if (ui != null && Time.time - instance.ActivateTime > 0.5f)
					Destroy(ui.gameObject);
			}
			if (instance.ItemUI != null)
				activeItems++;

			var animT = Time.time - instance.ActivateTime;
			var isActive = instance.IsActive;

			if (ui != null)
			{
				var rt = (RectTransform)ui.transform;
				// baseShift sums the eased slot heights above this icon, so two fully grown icons
				// put the third at y = -300.
				rt.anchoredPosition = new Vector2(0f, -baseShift * 150);
				rt.localScale = Vector3.one * (isActive ? Easing.PowerOut(0, 1, 3, Mathf.InverseLerp(0.2f, 0.5f, animT)) :
					Easing.PowerIn(1, 0, 3, Mathf.InverseLerp(0f, 0.3f, animT)));
				baseShift += isActive ? Easing.PowerInOut(0, 1, 3, Mathf.InverseLerp(0f, 0.4f, animT)) :
					Easing.PowerInOut(1, 0, 3, Mathf.InverseLerp(0f, 0.5f, animT));
			}
		}
	}
	public int GetIndex(UIMessageItem itemUI)
	{
		for (var i = 0; i < Instances.Count; i++)
			if (Instances[i].ItemUI == itemUI)
				return i;
		return -1;
	}
	public Instance GetInstance(UIMessageItem itemUI)
	{
		var index = GetIndex(itemUI);
		if (index < 0) return null;
		return Instances[index];
	}
	/// <summary>
	/// Does nothing for an icon that is no longer in the list.
	/// </summary>
	public void Open(UIMessageItem itemUI)
	{
		var instance = GetInstance(itemUI);
		if (instance != null)
		{
			var item = instance.Item;
			item.OnOpen?.Invoke(instance);
		}
	}
	public void RemoveMessage(Instance instance, float delay = 0f)
	{
		instance.IsEnabled = false;
		if (instance.IsActive)
		{
			instance.IsActive = false;
			// A positive delay puts ActivateTime in the future. The InverseLerp inputs stay
			// clamped at 0 until the delay passes, so the icon holds its size until then.
			instance.ActivateTime = Time.time + delay;
		}
	}
}
