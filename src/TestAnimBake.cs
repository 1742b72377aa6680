/*
 * Bakes the skinned mesh ten times every frame into one reused mesh, overwriting it each time.
 */
using UnityEngine;

public class TestAnimBake : MonoBehaviour {
	private Mesh mesh;

	void Update() {
		if (mesh == null) {
			mesh = new Mesh();
		}
		var renderer = GetComponent<SkinnedMeshRenderer>();
		for (int i = 0; i < 10; i++) {
			renderer.BakeMesh(mesh);
		}
	}
}
