/*
 * Holds a graph of PathNode children and moves Walker structs along curved segments between them.
 * OnDrawGizmos collects the nodes, fills each node's Distances with straight-line lengths and
 * draws each link in red. Walker reads those distances to turn world-unit movement into
 * per-segment Progress. A walker starts at a random entry node and picks each branch from bits of
 * its Seed. It ends when it reaches a node whose next node has no links.
 */
using System;
using UnityEngine;

public class Pathing : MonoBehaviour
{
	public PathNode[] EntryNodes;
	
	public PathNode[] Nodes;

	public Walker BeginWalker()
	{
		return new Walker(EntryNodes.SelectRandom());
	}

	/// <summary>
	/// Nodes and Distances are assigned only here, and Walker needs them. Nodes without links keep
	/// their old Distances, and null links get distance 0.
	/// </summary>
	public void OnDrawGizmos()
	{
		Nodes = GetComponentsInChildren<PathNode>();
		
		for (int i = 0; i < Nodes.Length; i++)
		{
			PathNode node = Nodes[i];
			if (node.NextNodes == null || node.NextNodes.Length == 0)
				continue;
			
			node.Distances = new float[node.NextNodes.Length];
			
			for (int j = 0; j < node.NextNodes.Length; j++)
			{
				PathNode nextNode = node.NextNodes[j];
				
				if (nextNode == null)
					continue;
				
				{
					node.Distances[j] = Vector3.Distance(node.transform.position, nextNode.transform.position);
				}
				
				// Draws each curve as ten chords from Interpolate at steps of 0.1.
				for (float t = 0f; t < 1f; t += 0.1f)
				{
					Vector3 a = Interpolate(node, nextNode, t);
					Vector3 b = Interpolate(node, nextNode, t + 0.1f);
					
					using (GizmosExt.GizmosColor gc = new GizmosExt.GizmosColor(Color.red))
					{
						Gizmos.DrawLine(a, b);
					}
				}
			}
		}
	}

	public struct Walker
	{
		public PathNode Node;
		public float Progress;
		public uint Seed;

		public Walker(PathNode node)
		{
			Node = node;
			Progress = 0f;

			// Two 16-bit random values fill the high and low halves of a 32-bit seed.
			Seed = (uint)(UnityEngine.Random.Range(0, 1<<16) << 16 | UnityEngine.Random.Range(0, 1<<16));
		}

		/// <summary>
		/// The low 8 bits choose the branch, e.g. low byte 7 with 3 links picks index 1.
		/// </summary>
		public int NextIndex => (int)(Seed & 255u) % Node.NextNodes.Length;

		public PathNode Next => Node.NextNodes[NextIndex];
		
		public bool IsValid => Node != null;
		public bool IsAtEnd => Progress >= 1f && Next.NextNodes.Length == 0;

		/// <summary>
		/// The argument is a distance in world units, not a fraction; a struct copy is moved so
		/// this walker stays put.
		/// </summary>
		public Vector3 GetPosition(float progress = 0f)
		{
			if (progress > 0f)
			{
				Walker clone = this;
				clone.MoveForward(progress);
				return clone.GetPosition();
			}

			return Pathing.Interpolate(Node, Next, Progress);
		}
		
		public Vector3 GetNormal()
		{
			return Pathing.InterpolateN(Node, Next, Progress);
		}

		public float DistanceToNext()
		{
			return (1f - Progress) * Node.Distances[NextIndex];
		}
		
		/// <summary>
		/// Returns the distance left on the current segment. The seed is rotated right by 3 bits so
		/// the next node reads different bits; on the last segment the walker stays and Progress
		/// becomes 1.
		/// </summary>
		public float MoveToNext()
		{
			float distanceAdded = DistanceToNext();

			if (Next.NextNodes.Length > 0)
			{
				Progress = 0f;
				Node = Next;
				
				Seed = (Seed >> 3) | (Seed << 29); // change seed
			}
			else
			{
				Progress = 1f;
			}

			return distanceAdded;
		}

		/// <summary>
		/// Backward moves clamp at the start of the current segment and never return to an earlier
		/// node. Forward moves cross segment ends: with Distances 10, Progress 0.5 and amount 8,
		/// MoveToNext uses 5, then 3 units on a 12-long segment give Progress 0.25.
		/// </summary>
		public void MoveForward(float amount)
		{
			// Backwards
			if (amount < -0.0001f)
			{
				float currentDistance = Node.Distances[NextIndex];
				Progress = Mathf.Max(0f, Progress + amount / currentDistance);
				return;
			}
				
			// Forwards
			while (amount > 0.0001f)
			{
				float currentDistance = Node.Distances[NextIndex];
				float remaining = (1f - Progress) * currentDistance;

				if (remaining <= amount)
				{
					amount -= MoveToNext();
					
					if (IsAtEnd)
						break;
				}
				else
				{
					Progress += amount / currentDistance;
					break;
				}
			}
		}

		/// <summary>
		/// Places the transform midway between the current point and the point delta ahead, facing
		/// the point ahead; the transform needs a parent.
		/// </summary>
		public void PushToTransform(Transform transform, float delta)
		{
			Transform parent = transform.parent;
			
			Walker walker = this;

			if (delta != 0f)
				walker.MoveForward(delta);

			Vector3 p0 = GetPosition(0f);
			Vector3 p1 = walker.GetPosition(0f);
			
			transform.localPosition = parent.InverseTransformPoint((p0 + p1) / 2f);

			transform.LookAt(p1, GetNormal());
		}

		/// <summary>
		/// Sums segment lengths on a copy, following the same seed-driven branches this walker will
		/// take.
		/// </summary>
		public float EstimateRemaining()
		{
			float result = 0f;
			Walker wc = this;

			while (!wc.IsAtEnd)
				result += wc.MoveToNext();

			return result;
		}
	}
	
	/// <summary>
	/// Eased blend between node positions plus a bend from handles along each node's forward axis,
	/// half the straight distance long. The t(1-t)/0.5 factor is 0 at both ends and 0.5 at t 0.5.
	/// </summary>
	private static Vector3 Interpolate(PathNode n0, PathNode n1, float interpolate)
	{
		Vector3 p0 = n0.transform.position;
		Vector3 p1 = n1.transform.position;
		
		float distanceBetweenLinear = Vector3.Distance(p0, p1);
		Vector3 startHandle  = n0.transform.TransformDirection(0f, 0f, distanceBetweenLinear * 0.5f);
		Vector3 finishHandle = n1.transform.TransformDirection(0f, 0f, - distanceBetweenLinear * 0.5f);
		
		float e = Easing.PowerInOut(0f, 1f, 2f, interpolate);

		Vector3 handle = Vector3.Lerp(startHandle, finishHandle, e);
		
		return Vector3.Lerp(p0, p1, e) + handle * interpolate * (1f - interpolate) / 0.5f;
	}
	private static Vector3 InterpolateN(PathNode n0, PathNode n1, float interpolate)
	{
		return Vector3.Lerp(n0.transform.up, n1.transform.up, interpolate);
	}
}
