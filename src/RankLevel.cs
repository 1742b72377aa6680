/*
 * Tracks a rank as a fractional LevelF that grows continuously and an integer LevelI that advances
 * only when CommitLevel is called, recording the time of each level-up. Each reached level can
 * hold one bonus choice in LevelChoices, which is an index into Characters or -1 when unspent.
 * ApplyUpgrades counts how many levels picked each character and applies that character's bonus
 * once with the count. Serialize round-trips LevelF plus the choice list, replaying the choices
 * through SelectBonusId on read.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankLevel : MonoBehaviour
{
    public int CurrentLevel { get { return LevelI; } }
    public float TimeSinceLevelUp { get { return Time.time - levelUpTime; } }
    public float TimeSincePoint { get { return Time.time - pointTime; } }
    /// <summary>
    /// These comparisons use the fractional LevelF, not the committed level.
    /// </summary>
    public static bool operator <(RankLevel l, float v) { return l.LevelF < v; }
    public static bool operator >(RankLevel l, float v) { return l.LevelF > v; }

    [System.NonSerialized] public float LevelF;
    [System.NonSerialized] public int LevelI = 1;
    public string[] RankNames;
    public RankCharacter[] Characters;

    private float levelUpTime = -100;
    private float pointTime = -100;
    public List<LevelChoiceData> LevelChoices = new List<LevelChoiceData>();
    [System.Serializable]
    public struct LevelChoiceData
    {
        public sbyte BonusId;
    }

    public string GetRankName()
    {
        // Levels past the last name reuse the final entry.
        return RankNames[Mathf.Min(CurrentLevel, RankNames.Length - 1)];
    }

    public float TimeSinceLevel(int level)
    {
        // Returns MaxValue once the level has been passed and -1 while it is still ahead, so
        // callers can tell "long ago" from "not yet".
        if(CurrentLevel > level) { return float.MaxValue; }
        if(CurrentLevel < level) { return -1f; }
        return TimeSinceLevelUp;
    }

    public int SelectBonus(int levelId, int itemId)
    {
        // Mixes the level into an offset i and a stride j (1 to 3), so each level lists characters
        // in a different order. Example: levelId 2 becomes 3, giving i = 1 and j = 3; itemId 1
        // with four characters then gives (1 + 3) % 4 = 0.
        levelId = levelId + 1;
        int i = (levelId / 2) % 3;
        int j = 1 + ((levelId + 1) / 2) % 3;
        return (i + itemId * j) % Characters.Length;
    }

    public RankCharacter GetCharacter(int bonusId)
    {
        return Characters[bonusId];
    }

    public void SelectBonusId(int level, int bonusId)
    {
        // Pads with unspent (-1) entries so any level index can be written.
        while(level >= LevelChoices.Count) { LevelChoices.Add(new LevelChoiceData() { BonusId = -1 }); }

        // Skipped while loading, so replayed choices are not reported again.
        if(!Singleton<Game>.Instance.IsLoading) { Game.AnalyticEvent("rankChoice", new Dictionary<string, object>() { {"level", level }, { "bonus", bonusId } }); }

        // Read-modify-write is needed because the list holds structs.
        var choice = LevelChoices[level];
        choice.BonusId = (sbyte)bonusId;
        LevelChoices[level] = choice;

        pointTime = Time.time;
        Singleton<Game>.Instance.Technology.MarkUpgradesDirty();
    }

    public int GetBonusId(int level)
    {
        if(level < LevelChoices.Count) { return LevelChoices[level].BonusId; }
        return -1;
    }

    public int ComputeBonusC(int c, int maxLevel = -1)
    {
        if(maxLevel == -1) { maxLevel = CurrentLevel; }
        int result = 0;

        for(int i = 0; i < maxLevel; i++)
        {
            int k = GetBonusId(i);
            // A c of -2 counts every level with any choice; any other c counts levels whose choice
            // equals c, so -1 counts unspent ones. Only levels below maxLevel are checked.
            if(c == -2 ? k != -1 : k == c) { result++; }
        }
        return result;
    }

    public int GetUnspentBonusCount()
    {
        int result = 0;
        for(int i = 0; i < CurrentLevel; i++) { if(GetBonusId(i) == -1) { result++; } }
        return result;
    }

    public bool CommitLevel()
    {
        // Only ever raises LevelI. For example, LevelF 4.7 with LevelI 3 commits to 4, while a
        // LevelF below LevelI returns false and changes nothing.
        int deltaI = Mathf.FloorToInt(LevelF) - LevelI;
        if(deltaI > 0)
        {
            LevelI += deltaI;
            levelUpTime = Time.time;
            return true;
        }
        return false;
    }

    public Upgrade.StateData ApplyUpgrades(Upgrade.StateData state)
    {
        for(int i = 0; i < Characters.Length; i++)
        {
            RankCharacter c = Characters[i];
            int bonusC = ComputeBonusC(i);
            if(bonusC > 0) { state = c.Bonus.Apply(state, bonusC); }
        }
        return state;
    }

    public void NotifyPrestige()
    {
        CommitLevel();
        // Drops the fractional progress so LevelF restarts from the committed level.
        LevelF = LevelI;
    }

    public static void Serialize(Serializer serializer, RankLevel rank)
    {
        // A null rank still writes or consumes the same fields, with zeros in place of its values.
        float levelF = rank != null ? rank.LevelF : 0f;
        levelF = serializer.SerializeInline(levelF);
        if(serializer.IsReading && rank != null)
        {
            rank.LevelF = levelF;
            rank.LevelI = Mathf.FloorToInt(levelF);
        }

        int count = rank != null ? rank.LevelChoices.Count : 0;
        serializer.Serialize(ref count);

        for(int i = 0; i < count; i++)
        {
            // In the default unchecked context an unspent -1 is written as 255, and it turns back
            // into -1 when SelectBonusId casts it to sbyte.
            byte bonusId = (byte)(rank != null && i < rank.LevelChoices.Count ? rank.LevelChoices[i].BonusId : -1);
            if(serializer.Serialize(ref bonusId))
            {
                // The replay goes through SelectBonusId, so it also pads the list, stamps
                // pointTime and marks upgrades dirty.
                if(rank != null) { rank.SelectBonusId(i, bonusId); }
            }
        }
    }
}
