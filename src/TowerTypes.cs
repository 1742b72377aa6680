/*
 * Holds a stage's ordered tower types and gives them ids numbered from BaseIndex, so ids run on
 * across stages.
 */
using System;
using UnityEngine;

public class TowerTypes : MonoBehaviour
{
	public TowerType[] Towers;
	public int BaseIndex;

	[ContextMenu("Pull Towers")]
	public void PullTowers()
	{
		// Child types are taken in hierarchy order, which sets both the merge order and the ids.
		Towers = GetComponentsInChildren<TowerType>();
		UpdateIds();
	}

	[ContextMenu("Update IDs")]
	public void UpdateIds()
	{
		for(int i = 0; i < Towers.Length; i ++)
		{
			Towers[i].TowerId = BaseIndex + i;
		}
	}

	public TowerType GetFirst()
	{
		// Throws on an empty array.
		return Towers[0];
	}

	public TowerType GetNext(TowerType type)
	{
		// The last type yields null; a type not in the array gives index -1 and so yields the
		// first type.
		int id = Array.IndexOf(Towers, type);
		if(id < Towers.Length-1)
		{
			return Towers[id + 1];
		}
		return null;
	}
	
	public int GetId_Local(TowerType type)
	{
		return type.TowerId - BaseIndex;
	}
	public int GetId(TowerType type)
	{
		int towerId = type.TowerId;
		// An id outside BaseIndex..BaseIndex+count-1 belongs to another stage's list and gives -1.
		if(towerId < BaseIndex)
		{
			return -1;
		}
		if(towerId >= BaseIndex + Towers.Length)
		{
			return -1;
		}

		return type.TowerId;
	}
}
