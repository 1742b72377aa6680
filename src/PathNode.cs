/*
 * Graph node for Pathing: outgoing links and matching per-link distances.
 */
using UnityEngine;

public class PathNode : MonoBehaviour
{
	public PathNode[] NextNodes;
	public float[] Distances;
}
