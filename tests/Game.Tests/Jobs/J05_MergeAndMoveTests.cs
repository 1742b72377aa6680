/*
 * Checks dragging towers on the first slotted stage. Two tier-1 towers and a tier-2 tower are
 * forced in and AutoMerge is bought. Dragging one tier-1 onto the other makes a tier-2, which
 * merges on its own with the existing one into a tier-3, counted as two merges with their XP. The
 * survivor is then dragged to an empty unlocked slot, and when dropped over the sky it flies back
 * there. The at helper builds a tower's scene path under its slot's Pivot, the form the runner's
 * dragto command takes.
 */
using UnityEngine;
using Xunit;

namespace Jobs
{
    public class J05_MergeAndMoveTests
    {
        [Fact]
        public void DraggingMergesSameTiersAndAutoMergesMovesOntoAnEmptySlotAndReturnsFromElsewhere()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                SSlotted stage = (SSlotted)game.Earth.Stages[0];
                System.Func<ETower, string> at = t => stage.GetSlotForEntity(t).name + "/Pivot/" + t.name;
                ETower a = game.ForceSpawnTower(0), b = game.ForceSpawnTower(0), c = game.ForceSpawnTower(1);
                game.Technology.NotifyPurchased(game.Technology.GetItem("AutoMerge"));
                ESlot cSlot = stage.GetSlotForEntity(c);
                float xp = game.Rank.LevelF;

                run.Run("wait 1", "dragto " + at(a) + " " + at(b), "frames 2");
                Assert.Contains(Object.FindObjectsOfType<Anim_Merge>(), m => m.ParentMerge != null); // a copy of the template plays
                string shown = run.Run("wait 1", "show");
                Assert.Contains("OUnlockTurret/Content/TXT_Name = \"Tower 3\"", shown);

                // The new tier 2 tower merged by itself with the other one: one tier 3 tower is left.
                ETower merged = Assert.Single(stage.Towers);
                Assert.Same(stage.TowerTypes.Towers[2], merged.Type);
                Assert.Equal(2, game.Stats.MergeCount.Count);
                Assert.Equal(xp + 2 * Game.LevelXP_TowerMerged, game.Rank.LevelF, 4);
                // The tier-3 tower sits in c's old slot, where the automatic merge happened.
                Assert.Same(cSlot, stage.GetSlotForEntity(merged));

                // from is read before the move so its slot can be checked for emptiness
                // afterwards.
                ESlot from = stage.GetSlotForEntity(merged), empty = stage.Slots.Find(s => s.Unlocked && s.BoundItem == null);
                run.Run("dragto " + at(merged) + " " + empty.name, "wait 1");
                Assert.Same(empty, stage.GetSlotForEntity(merged));
                Assert.Null(from.BoundItem);

                // Dropped over the sky, it returns to its slot.
                Vector3 p = Camera.main.WorldToScreenPoint(merged.GetComponentInChildren<Collider>().bounds.center);
                // Drags from the tower's screen position to screen point 540,1700, above the
                // slots.
                run.Run("drag " + (int)p.x + " " + (int)p.y + " 540 1700 0.5");
                // Just after release the tower is still more than 3 units away, so it travels back
                // rather than snapping; a second later it is home.
                Assert.True(Vector3.Distance(empty.transform.position, merged.transform.position) > 3);
                run.Run("wait 1");
                Assert.Same(empty, stage.GetSlotForEntity(merged));
                Assert.Equal(empty.transform.position.x, merged.transform.position.x, 1);
            }
        }
    }
}
