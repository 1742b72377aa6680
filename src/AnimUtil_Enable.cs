using System;
using UnityEngine;

public class AnimUtil_Enable : MonoBehaviour
{
	private Animator animator;

	public void Awake()
	{
		this.animator = base.GetComponent<Animator>();
	}

	public void LateUpdate()
	{
		AnimatorStateInfo stateInfo = this.animator.GetCurrentAnimatorStateInfo(0);
		int i = 0;
		int count = this.Items.Length;
		while (i < count)
		{
			AnimUtil_Enable.ItemEnables itemEnables = this.Items[i];
			bool enabled = false;
			if (stateInfo.IsName(itemEnables.State))
			{
				// normalizedTime counts completed loops, so the fractional part gives the position
				// in the current cycle: 2.3 becomes 0.3.
				float time = stateInfo.normalizedTime % 1f;
				// Both bounds are exclusive, so the item stays off at exactly BeginTime or
				// EndTime.
				enabled = (time > itemEnables.BeginTime && time < itemEnables.EndTime);
			}
			// Items whose State is not playing on layer 0 are switched off every frame.
			itemEnables.Item.SetActive(enabled);
			i++;
		}
	}

	public AnimUtil_Enable.ItemEnables[] Items;

	[Serializable]
	public struct ItemEnables
	{
		public GameObject Item;

		public string State;

		public float BeginTime;

		public float EndTime;
	}
}
