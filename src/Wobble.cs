/*
 * Rocks the object about its forward axis by up to 3 degrees. The phase is seeded from the
 * instance id and the speed varies over time, so copies drift out of sync.
 */
using UnityEngine;

public class Wobble : MonoBehaviour {
	private float waveTime;

	public void Awake() {
		waveTime = GetInstanceID() % 1000;
	}

	public void Update() {
		waveTime += Time.deltaTime * (1.3f + Mathf.Sin(waveTime + Time.time));
		transform.localRotation = Quaternion.AngleAxis(3 * Mathf.Sin(waveTime * 10.0f), Vector3.forward);
	}
}
