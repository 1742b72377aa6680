/*
 * A tower piece that also runs in the editor. CloneVisuals copies another fragment's mesh,
 * materials and size, sharing the mesh and materials by reference.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TowerFragment : MonoBehaviour {
	public MeshFilter MeshFilter;
	public MeshRenderer MeshRenderer;
	public Vector3 Size;

	public void CloneVisuals(TowerFragment other) {
		MeshFilter.sharedMesh = other.MeshFilter.sharedMesh;
		MeshRenderer.sharedMaterials = other.MeshRenderer.sharedMaterials;
		Size = other.Size;
	}
}
