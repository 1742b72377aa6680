/*
 * Serializable data for baked fragments: named position, rotation and scale records, plus an array
 * of parent transforms.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BakedFragmentDataShared
{
	public Item[] Items;

	[Serializable]
	public struct Item
	{
		public string Name;
		public Vector3 Position;
		public Quaternion Rotation;
		public Vector3 Scale;
	}
}

[System.Serializable]
public class BakedFragmentData
{
	public Transform[] Parents;
}
