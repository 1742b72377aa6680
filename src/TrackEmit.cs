/*
 * Feeds a track on the globe while this object is within the track's range and its tower is not
 * being dragged. Leaving range only drops the reference, and the track removes the entry 4 seconds
 * after its last point. Coming back starts a new track.
 */
using UnityEngine;

public class TrackEmit : MonoBehaviour {
	private Tracks.Instance instance;
	public Tracks Track;
	public ETower Tower;
	public float Width = 0.1f;
	public float Lead = 0.1f;
	public int Count = 15;
	public Color Color = Color.white;

	public void Update() {
		var localPos = Track.transform.InverseTransformPoint(transform.position);
		var close = !Tower.IsDragging && Track.IsNear(transform.position);
		if (close) {
			if (instance == null) {
				instance = Track.AddItem(Width, Color, Count);
			}
			Track.NotifyPoint(instance, localPos, Track.transform.InverseTransformDirection(transform.forward) * Lead);
		} else if (instance != null) {
			instance = null;
		}
	}
}
