/*
 * Draws ribbons for several emitters on a sphere of Radius, all in one dynamic mesh. In each
 * Instance, Points[0] is a lead point ahead, Points[1] is the current position and later points
 * are history. Distances accumulate path length and become the V texture coordinate. LateUpdate
 * drops instances not updated for 4 seconds, then rebuilds the whole mesh.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tracks : MonoBehaviour {
	public class Instance {
		public Vector3[] Points;
		public float[] Distances;
		public float Width;
		public Color Color;
		public float LastUpdateTime;
	}

	private static int[] _quadInds = new int[] {
		0, 2, 1,
		1, 2, 3,
	};

	public float Radius = 10;
	public float ErrorMargin = 0.5f;
	public Transform Globe;
	Vector3[] vertices;
	Color[] vcolors;
	Vector2[] vuvs;
	int[] indices;
	List<Instance> items = new List<Instance>();

	public bool IsNear(Vector3 position) {
		return (position - transform.position).sqrMagnitude < ((Radius + ErrorMargin) * (Radius + ErrorMargin));
	}

	public Instance AddItem(float width, Color color, int count = 15) {
		var item = new Instance {
			Width = width, Color = color,
			Points = new Vector3[count],
			Distances = new float[count],
		};
		items.Add(item);
		return item;
	}

	public void NotifyPoint(Instance instance, Vector3 pos, Vector3 fwd) {
		pos = pos.normalized * Radius;
		var instLen = instance.Points.Length;
		// History shifts by one only after the head moves more than four widths from Points[2].
		// With width 0.1, a point is recorded about every 0.4 units.
		if ((instance.Points[2] - pos).magnitude > instance.Width * 4) {
			for (int i = instLen - 1; i > 1; i--) {
				instance.Points[i] = instance.Points[i - 1];
				instance.Distances[i] = instance.Distances[i - 1];
			}
			// Once the oldest distance passes 8, all distances drop by 8, which keeps the UV
			// values bounded.
			if (instance.Distances[instLen - 1] > 8) {
				for (int i = 0; i < instLen; i++) {
					instance.Distances[i] -= 8;
				}
			}
		}
		instance.Points[1] = pos;
		instance.Points[0] = (pos + fwd).normalized * Radius;
		instance.Distances[1] = instance.Distances[2] + (instance.Points[1] - instance.Points[2]).magnitude;
		instance.Distances[0] = instance.Distances[1] + (instance.Points[0] - instance.Points[1]).magnitude;
		if (instance.Points.Length == 3) {
			// With only three points there is no history, so the tail is mirrored behind the head.
			instance.Points[2] = instance.Points[1] * 2 - instance.Points[0];
		}
		instance.LastUpdateTime = Time.time;
	}

	public void NotifyEnd(Instance instance, Vector3 pos) {
		pos = instance.Points[0];
		// The lead point moves five widths beyond the head, along the direction from Points[2] to
		// the old lead point, and is projected back onto the sphere.
		pos = instance.Points[1] + (pos - instance.Points[2]).normalized * (instance.Width * 5);
		pos = pos.normalized * Radius;
		instance.Points[0] = pos;
	}

	public void LateUpdate() {
		for (int i = 0; i < items.Count; i++) {
			if (Time.time - items[i].LastUpdateTime > 4) {
				// Stepping i back avoids skipping the item that slides into the removed slot.
				items.RemoveAt(i--);
			}
		}
		UpdateMesh();
	}

	public void UpdateMesh() {
		int maxComputeCount = 0;
		int maxIndicesCount = 0;
		for (int i = 0; i < items.Count; i++) {
			var inst = items[i];
			maxComputeCount += inst.Points.Length * 2;
			maxIndicesCount += (inst.Points.Length - 1) * _quadInds.Length;
		}

		// Buffers are reallocated only when too small, with room for 10 more points and four times
		// the needed vertices. Most frames therefore reuse them.
		if (vertices == null ||
			vertices.Length < maxComputeCount ||
			indices.Length < maxIndicesCount) {
			maxComputeCount += 10;
			maxIndicesCount += 10 * _quadInds.Length;
			vertices = new Vector3[maxComputeCount * 4];
			vcolors = new Color[maxComputeCount * 4];
			vuvs = new Vector2[maxComputeCount * 4];
			indices = new int[maxIndicesCount];
		}
		int vi = 0;
		int ii = 0;
		for (int i = 0; i < items.Count; i++) {
			var inst = items[i];
			int pointCount = 0;
			for (; pointCount < inst.Points.Length; pointCount++) {
				// New instances start with every point at the origin, so the first zero point
				// marks the end of the points filled so far.
				if (inst.Points[pointCount] == Vector3.zero) {
					break;
				}
			}
			for (int j = 0; j < pointCount; j++) {
				var prev = inst.Points[Mathf.Max(0, j - 1)];
				var pos = inst.Points[j];
				var next = inst.Points[Mathf.Min(pointCount - 1, j + 1)];
				var fwd = pos - Vector3.zero;
				// The cross of the sphere normal and the chain direction gives the ribbon's
				// sideways direction along the surface.
				var perp = Vector3.Cross(fwd, prev - next).normalized;
				var col = inst.Color;
				var dst = inst.Distances[j];
				// Both ends are transparent, so the ribbon fades in and out.
				if (j == 0 || j == pointCount - 1) {
					col = Color.clear;
				}

				AddVertex(ref vi, pos + perp * inst.Width, col, new Vector2(0, dst));
				AddVertex(ref vi, pos - perp * inst.Width, col, new Vector2(1, dst));
				// Each point after the first adds a quad joining its two vertices to the previous
				// point's two, which sit at vi-4 and vi-3.
				if (j > 0) {
					for (int k = 0; k < _quadInds.Length; k++) {
						indices[ii++] = vi - 4 + _quadInds[k];
					}
				}
			}
		}

		// Unused indices are zeroed, which makes degenerate triangles that draw nothing.
		for (; ii < indices.Length; ii++) {
			indices[ii] = 0;
		}

		var meshFilter = GetComponent<MeshFilter>();
		if (meshFilter.sharedMesh == null) {
			meshFilter.sharedMesh = new Mesh();
			meshFilter.sharedMesh.name = "Bullets";
			meshFilter.sharedMesh.MarkDynamic();
		}
		var mesh = meshFilter.sharedMesh;
		// A different vertex count needs Clear before new-sized arrays are assigned. The fixed
		// 100-unit bounds keep the mesh from being culled as it changes.
		if (mesh.vertexCount != vertices.Length) {
			mesh.Clear();
			mesh.vertices = vertices;
			mesh.colors = vcolors;
			mesh.uv = vuvs;
			mesh.triangles = indices;
			mesh.bounds = new Bounds(Vector3.zero, Vector3.one * 100);
			return;
		} else {
			mesh.vertices = vertices;
			mesh.colors = vcolors;
			mesh.uv = vuvs;
			mesh.triangles = indices;
		}
	}

	private void AddVertex(ref int vi, Vector3 pos, Color col, Vector2 uv) {
		vertices[vi] = pos; vcolors[vi] = col; vuvs[vi] = uv;
		vi++;
	}
}
