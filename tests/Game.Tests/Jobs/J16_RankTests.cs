/*
 * Checks the rank system: opening a crate and merging two towers each add their fixed XP to
 * Rank.LevelF. Crossing 1.0 raises CurrentLevel and shows the level-up overlay with the level and
 * rank name. After the overlay is dismissed, the rank tab shows one unspent bonus point. Picking
 * the middle card of level 0's line spends that point, applies its prestige factor and moves the
 * selection marker onto it.
 */
using UnityEngine;
using Xunit;

namespace Jobs
{
    public class J16_RankTests
    {
        [Fact]
        public void CratesAndMergesGiveXpALevelShowsTheOverlayAndPickingABonusCardAppliesIt()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                SSlotted stage = (SSlotted)game.Earth.Stages[0];
                // The path joins the tower's slot name, its Pivot child and the tower's name, the
                // form the dragto command is given below.
                System.Func<ETower, string> at = t => stage.GetSlotForEntity(t).name + "/Pivot/" + t.name;
                float xp = game.Rank.LevelF;
                run.Run("tapat Crate(Clone)", "wait 1");
                // Five-decimal tolerance, since LevelF is a float sum.
                Assert.Equal(xp + Game.LevelXP_CrateOpened, game.Rank.LevelF, 5);

                game.Rank.LevelF = 0.995f; // one merge short of rank 1
                // Both towers are spawned at level 1, so dragging one onto the other merges them.
                ETower a = game.ForceSpawnTower(1), b = game.ForceSpawnTower(1);
                string shown = run.Run("wait 1", "dragto " + at(a) + " " + at(b), "wait 4", "show"); // after the unlock overlay
                Assert.Equal(0.995f + Game.LevelXP_TowerMerged, game.Rank.LevelF, 5);
                Assert.Equal(1, game.Rank.CurrentLevel);
                Assert.Contains("OLevelUp/TXT_Level = \"Level 1\"", shown);
                Assert.Contains("OLevelUp/TXT_Rank = \"Private\"", shown);

                shown = run.Run("click BTN_LevelUpOK", "wait 1", "click BTN_Rank", "wait 1", "show");
                Assert.DoesNotContain("OLevelUp", shown);
                Assert.Contains("TAB_Rank/TXT_Unspent = \"Bonus points: 1\"", shown);
                Assert.Contains("RankLine(Clone)/Bonus1/TXT_Name = \"Prestige\"", shown);
                // Before a card is picked, the prestige factor is still 1.
                Assert.Equal(1f, game.Technology.State.PrestigeDiamondFactor);

                // The middle card: its bonus applies and the selection marker sits on it.
                run.Run("click RankLine(Clone)/Bonus1", "frames 2");
                // The level 0 line holds the card just picked, so it is found among all live
                // UIRankLine objects.
                UIRankLine line = System.Array.Find(Object.FindObjectsOfType<UIRankLine>(), l => l.Level == 0);
                Assert.Equal(line.Bonuses[1].transform.position, line.Selection.transform.position);
                // The Prestige card raises only PrestigeDiamondFactor, by 5%; StandardIncomeFactor
                // staying at 1 shows no other card applied.
                Assert.Equal(1.05f, game.Technology.State.PrestigeDiamondFactor, 4);
                Assert.Equal(1f, game.Technology.State.StandardIncomeFactor);
                Assert.Equal(0, game.Rank.GetUnspentBonusCount());
                shown = run.Run("wait 2", "show");
                Assert.Contains("TAB_Rank/TXT_Unspent = \"Bonus points: 0\"", shown);
                Assert.Contains("Stat2/TXT_Value = \"+5% (1)\"", shown);
            }
        }
    }
}
