/*
 * Each frame recomputes every achievement's Progress from its game stat, lets it only rise, and
 * queues the ones that reach a new whole tier. LateUpdate shows the queued, non-hidden ones on the
 * achievement bar one at a time, holding a Scene.Busy while it waits. After a successful platform
 * login all achievements are pushed, and Serialize stores progress and claimed counts as bytes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AchievementManager : MonoBehaviour {
	public Achievement[] Achievements;
	private Scene.Busy beginBusy;

	List<Achievement> newAchievements = new List<Achievement>();

	public void Start() {
		Singleton<Scene>.Instance.AddLoadItem(Init1);
	}

	private void Init1() {
		GPGames.Instance.WhenLogIn((result) => {
			if (result) {
				PushAchievements();
			}
		});
	}

	public int GetStarCount() {
		int count = 0;
		for (int i = 0; i < Achievements.Length; i++) {
			count += (Mathf.FloorToInt(Achievements[i].Progress));
		}
		return count;
	}

	public int GetTotalStarCount() {
		int total = 0;
		for (int i = 0; i < Achievements.Length; i++) {
			total += Achievements[i].Values.Length;
		}
		return total;
	}
	

	public void Update() {
		UpdateAchievements();
	}

	public void LateUpdate() {
		var ui = Singleton<Game>.Instance.GameUI.AchievementsUI;
		var uiBar = Singleton<Game>.Instance.GameUI.AchievementBarUI;

		// While the achievements page is open the queue is emptied, so nothing earned there is
		// announced on the bar.
		if (ui != null && ui.IsActive) {
			newAchievements.Clear();
		}

		while (newAchievements.Count > 0 && newAchievements[0].Hidden) {
			newAchievements.RemoveAt(0);
		}

		if (uiBar != null && newAchievements.Count > 0 && !uiBar.Activated) {
			// The busy request is created once, and nothing is shown until the scene reports it
			// active. At most one entry leaves the queue per frame.
			if (!beginBusy.IsValid) {
				beginBusy = new Scene.Busy(Scene.BusyId_AchievementBegin);
			}

			if (beginBusy.IsActive) {
				uiBar.Show(newAchievements[0]);
				newAchievements.RemoveAt(0);
			}
		} else {
			// When there is nothing to show or the bar is busy, the busy handle is released.
			beginBusy.Dispose();
		}
	}

	private void UpdateAchievements() {
		for (int i = 0; i < Achievements.Length; i++) {
			var achievement = Achievements[i];
			double value = -1;

			value = Singleton<Game>.Instance.Stats.GetStat(achievement.StatType, achievement.StatScope);

			// A stat of -1 means no value, and that achievement is skipped.
			if (value != -1) {
				// Progress starts at full completion and is replaced at the first threshold not
				// yet reached. With Values {10, 50} and a stat of 30, j=1 gives 1 +
				// (30-10)/(50-10) = 1.5.
				float progress = achievement.Values.Length;
				for (int j = 0; j < achievement.Values.Length; j++) {
					float minVal = j > 0 ? achievement.Values[j - 1] : 0;
					float tarVal = achievement.Values[j];
					if (value < tarVal) {
						progress = j + Mathf.Clamp01((float)((value - minVal) / (tarVal - minVal)));
						break;
					}
				}

				if (progress > achievement.Progress) {
					var isNewLevel = Mathf.FloorToInt(progress) > Mathf.FloorToInt(achievement.Progress);
					achievement.SetProgress(progress);
					if (isNewLevel) {
						Game.AnalyticEvent("achievement", new Dictionary<string, object> {
							{ "name", achievement.name },
							{ "lvl", achievement.GetCurrentLevel() }
						});

						// Reaching two tiers before the bar shows still queues the achievement
						// only once.
						if (!newAchievements.Contains(achievement)) {
							newAchievements.Add(achievement);
						}
					}
				}
			}
		}
	}

	private void PushAchievements() {
		for (int i = 0; i < Achievements.Length; i++) {
			var achievement = Achievements[i];
			achievement.PushToPlatform();
		}
	}

	public void NotifyLoad() {
		UpdateAchievements();
	}

	public static void Serialize(Serializer serializer, AchievementManager achievements) {
		// The count is the index after the last achievement with at least 0.04 progress. Trailing
		// achievements below that are not written, and 0.04 is one unit of the 1/25 byte encoding.
		short count = 0;
		if (achievements != null) {
			for (int i = 0; i < achievements.Achievements.Length; i++) {
				if (achievements.Achievements[i].Progress >= 0.04f) {
					count = (short)(i + 1);
				}
			}
		}
		serializer.Serialize(ref count);
		for (int i = 0; i < count; i++) {
			var achievement = achievements != null ? achievements.Achievements[i] : null;
			// Progress is stored in steps of 1/25. For example, 1.5 becomes byte 37 and reads back
			// as 1.48, and anything above 10.2 clamps to 255. Claimed is cast to a byte.
			var progress = achievement != null && serializer.IsWriting ? (byte)Mathf.Clamp(achievement.Progress * 25.0f, 0, 255) : (byte)0;
			var claimed = achievement != null ? (byte)achievement.Claimed : (byte)0;
			serializer.Serialize(ref progress);
			serializer.Serialize(ref claimed);
			if (achievement != null && serializer.IsReading) {
				achievement._SerializerSet(progress / 25.0f, claimed);
			}
		}
	}
}
