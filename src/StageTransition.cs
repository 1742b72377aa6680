/*
 * Lines a transition object's pivot up with a stage and toggles child groups by a progress value.
 * Entry and Exit each pair a pivot with a stage, and IsTransitionFor accepts the pair in either
 * order.
 */
using UnityEngine;
using System;

public class StageTransition : MonoBehaviour
{
	[Serializable]
	public struct Interface
	{
		public Transform Pivot;

		public Stage Stage;
	}

	[Serializable]
	public struct VisibilityData
	{
		public Transform[] Transforms;

		public float StartTime;

		public float EndTime;
	}

	public Interface Entry;

	public Interface Exit;

	public VisibilityData[] VisibilityStates;

	public float CriticalLerp = 0.5f;

	[ContextMenu("Set to entry")]
	public void SetToEntry()
	{
		Apply(Entry);
	}

	[ContextMenu("Set to exit")]
	public void SetToExit()
	{
		Apply(Exit);
	}

	public bool IsTransitionFor(Stage s0, Stage s1)
	{
		return (Entry.Stage == s0 && Exit.Stage == s1) || (Entry.Stage == s1 && Exit.Stage == s0);
	}

	public Matrix4x4 GetInterfaceMatrix(Interface iface)
	{
		// The pivot's pose in this object's own space.
		return base.transform.worldToLocalMatrix * iface.Pivot.localToWorldMatrix;
	}

	private void Apply(Interface iface)
	{
		Matrix4x4 stageMatrix = iface.Stage.transform.localToWorldMatrix;
		Matrix4x4 interfaceMatrix = GetInterfaceMatrix(iface);
		// Solving stage = this × pivotLocal for this gives stage × inverse, which places the pivot
		// on the stage transform.
		Matrix4x4 matrix = stageMatrix * Matrix4x4.Inverse(interfaceMatrix);
		base.transform.position = matrix.MultiplyPoint3x4(Vector3.zero);
		base.transform.rotation = GetFromMatrix(matrix);
		// Scale is uniform, taken from the length of the transformed x axis.
		base.transform.localScale = Vector3.one * matrix.MultiplyVector(Vector3.right).magnitude;
	}

	public static Quaternion GetFromMatrix(Matrix4x4 mat)
	{
		return Quaternion.LookRotation(mat.MultiplyVector(Vector3.forward), mat.MultiplyVector(Vector3.up));
	}

	public void SetVisibility(float lerp)
	{
		for (int i = 0; i < VisibilityStates.Length; i++)
		{
			VisibilityData visibilityData = VisibilityStates[i];
			// Both bounds are exclusive, so lerp exactly at StartTime or EndTime hides the group.
			bool active = lerp > visibilityData.StartTime && lerp < visibilityData.EndTime;
			for (int j = 0; j < visibilityData.Transforms.Length; j++)
			{
				visibilityData.Transforms[j].gameObject.SetActive(active);
			}
		}
	}
}
