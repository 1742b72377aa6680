/*
 * Holds one tiered achievement. Progress counts finished tiers as its whole part, plus the
 * fraction toward the next threshold in Values, so a Progress equal to Values.Length means
 * complete. Claimable gems grow with each tier reached, and SetProgress reports to the Android
 * games platform only when the completion percentage crosses an even step.
 */
using UnityEngine;

public class Achievement : MonoBehaviour {
	public string Title;
	public string Description;
	public Sprite Icon;
	public Sprite LargeIdentity;
	public string PlatformIdAndroid;
	public bool Hidden;

	[Header("Achievement")]
	public GameStats.StatTypes StatType;
	public GameStats.StatScopes StatScope;
	public float[] Values;
	public ResourceSet Claimable = new ResourceSet(Currency.Premium, 1);

	//Serialized Data
	public float Progress { get; private set; }
	public int Claimed { get; private set; }
	public bool IsComplete { get { return Progress >= Values.Length; } }

	public string GetDescription(int levelId) {
		return TechItem.SetValue(Description, new TechItem.ValueData {
			Value = Values[levelId],
		});
	}

	public void PushToPlatform() {
		// Value's must be percentaged
		float progressPerc = Progress / Values.Length;
		progressPerc = Mathf.FloorToInt(100 * progressPerc);
		// Below 2% completion nothing is sent to the platform.
		if (progressPerc < 2) {
			return;
		}
		GPGames.Instance.SetAchievementProgress(PlatformIdAndroid, progressPerc);
	}

	public int GetCurrentLevel() {
		return Mathf.FloorToInt(Progress);
	}

	/// <summary>
	/// Triangular total: tier 3 gives 3*4/2 = 6 gems (1+2+3), so each tier pays one gem more than
	/// the one before.
	/// </summary>
	public int GetGemTotal() {
		int levelId = GetCurrentLevel();
		return levelId * (levelId + 1) / 2;
	}

	public void SetProgress(float value) {
		// Rounds completion down to an even percent. For example, Progress 1.3 of 5 tiers is 26%,
		// which is step 26. A push happens only when the new step is higher, which keeps platform
		// calls few.
		int prevStep = Mathf.FloorToInt(100 * Progress / Values.Length / 2) * 2;
		Progress = value;
		int nextStep = Mathf.FloorToInt(100 * Progress / Values.Length / 2) * 2;
		if (nextStep > prevStep && GPGames._IsLoggedIn) {
			PushToPlatform();
		}
	}

	public int GetUnclaimed() {
		int gemTotal = GetGemTotal();
		return gemTotal - Claimed;
	}

	public int Claim() {
		int gemTotal = GetGemTotal();
		int unclaimed = gemTotal - Claimed;
		if (unclaimed > 0) {
			// Claimed only ever rises to the current total, so calling Claim again with nothing
			// new returns 0.
			Claimed += unclaimed;
			return unclaimed;
		}
		return 0;
	}

	public void _SerializerSet(float progress, byte claimed) {
		Progress = progress;
		Claimed = claimed;
	}
}
