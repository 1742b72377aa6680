/*
 * Holds a charge fraction filled by DeliverCharge and reset by BeginRun, which also rolls where
 * the run ends. Serialize stores the charge as one of 256 steps.
 */
using System;
using UnityEngine;

public class Quest : MonoBehaviour
{
	[NonSerialized]
	public float Charge;

	public bool HasCharge => Charge >= 1f || Mathf.Approximately(Charge, 1f); // 50 crates of 0.02f sum to 0.9999996f

	public struct RunOutcome
	{
		public int EndRound;
		public int EndBattle;

		public bool IsRun(int roundId, int entityId)
		{
			return roundId == EndRound && entityId == EndBattle;
		}

		/// <summary>
		/// Orders positions by round, then battle: with end (1, 1), both (2, 0) and (1, 1) are
		/// passed, but (1, 0) is not.
		/// </summary>
		public bool IsPassed(int roundId, int entityId)
		{
			if (roundId > EndRound)
				return true;
			
			return roundId == EndRound && entityId >= EndBattle;
		}
	}

	public RunOutcome BeginRun()
	{
		Charge = 0f;

		// EndRound is 1 or 2 and EndBattle 0 or 1, since integer Random.Range excludes its upper
		// bound.
		return new RunOutcome
		{
			EndRound = UnityEngine.Random.Range(1, 3),
			EndBattle = UnityEngine.Random.Range(0, 2),
		};
	}

	[ContextMenu("Charge Full")]
	public void ChargeFull()
	{
		Charge = 1f;
	}

	public float GetDisplayCharge()
	{
		return Charge;
	}

	public void DeliverCharge(float amount)
	{
		Charge += amount;
	}

	public static void Serialize(Serializer serializer, Quest quest)
	{
		// Rounds to the nearest step, e.g. 0.5 becomes 128 and reads back as about 0.502.
		int val = quest != null
			? Mathf.Clamp(Mathf.RoundToInt(quest.Charge * 255f), 0, 255) : 0;
		
		if (serializer.Serialize(ref val) && quest != null)
			quest.Charge = val / 255f;
	}
}
