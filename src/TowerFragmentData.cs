/*
 * Computes the world placement of one baked tower fragment from the tower type's shared item data
 * and the tower's parent transform at that index. LocalMatrix packs the result into a TRS matrix.
 */
using System;
using UnityEngine;

public class TowerFragmentData : MonoBehaviour {
	public Transform[] FragmentLocations;

	public struct FragmentLocation {
		public int FragmentId;
		public string Name;
		public Vector3 Position;
		public Quaternion Rotation;
		public Vector3 Scale;

		public FragmentLocation(int fragId, ETower tower) {
			FragmentId = fragId;

			var type = tower.Type;
			var item = type.BakedFragmentShared.Items[fragId];
			var transform = tower.BakedFragmentData.Parents[fragId];

			Name = item.Name;

			if (transform != null) {
				Position = transform.TransformPoint(item.Position);
				Rotation = transform.rotation * item.Rotation;
				// Each scale axis is the length of the parent transform applied to the item's
				// rotated axis, times the item's own scale. This measures non-uniform parent
				// scaling in the item's frame.
				Scale = Vector3.Scale(new Vector3(transform.TransformVector(item.Rotation * Vector3.right).magnitude,
					transform.TransformVector(item.Rotation * Vector3.up).magnitude,
					transform.TransformVector(item.Rotation * Vector3.forward).magnitude), item.Scale);
			} else {
				// With no parent, the fragment sits at the origin at 1% size.
				Position = Vector3.zero;
				Rotation = Quaternion.identity;
				Scale = Vector3.one * 0.01f;
			}
		}

		public Matrix4x4 LocalMatrix { get { return Matrix4x4.TRS(Position, Rotation, Scale); } }

	}
}
