/*
 * Shows one seed-chosen option per group and leaves groups of zero or one option alone.
 */
using UnityEngine;
using System;

public class StripProps : MonoBehaviour
{
	[Serializable]
	public struct GroupData
	{
		public Transform[] Options;
	}

	public GroupData[] Groups;

	public void Initialise(int seed)
	{
		for (int i = 0; i < Groups.Length; i++)
		{
			GroupData groupData = Groups[i];
			if (groupData.Options.Length <= 1)
			{
				continue;
			}
			// Group i uses seed/(3i+1); for example, seed 10 with three options picks option 1 in
			// group 0 and option 2 in group 1.
			int selected = seed / (i * 3 + 1) % groupData.Options.Length;
			for (int j = 0; j < groupData.Options.Length; j++)
			{
				Transform option = groupData.Options[j];
				if (option != null)
				{
					option.gameObject.SetActive(j == selected);
				}
			}
		}
	}
}
