/*
 * Walks a fresh game through the whole tutorial with commands, checking the speech text, the hand
 * pointer and which tab buttons are locked at each step. Each step is advanced by the action it
 * asks for: tapping the crate, buying in the shop, merging, buying Crate Drop, ranking up, and
 * visiting a new stage and coming back. Where a step needs a state that a player would reach
 * slowly, towers are force-spawned or the rank is set close to full. After the last step, stronger
 * towers set off a later conversation.
 */
using System.Linq;
using Xunit;

namespace Jobs
{
    public class J29_TutorialTests
    {
        /// <summary>
        /// The suffix that the show command appends to a control that cannot be used.
        /// </summary>
        const string Locked = " (not interactable)";

        [Fact]
        public void AFreshGameRunsTheTutorialWithSpeechHandAndTabLocksToTheEndThenATriggeredConversation()
        {
            using (GameRunner run = GameRunner.Boot())
            {
                Game game = run.Game;
                SSlotted stage = (SSlotted)game.Earth.Stages[0];
                Breadcrumbs crumbs = game.Coordinator.Breadcrumbs;
                // Builds the slot/Pivot/tower scene path that the dragto command resolves, so a
                // drag goes from one tower's slot to another's.
                System.Func<ETower, string> at = t => stage.GetSlotForEntity(t).name + "/Pivot/" + t.name;
                // Only the start of a speech line is matched, so longer lines still pass.
                System.Func<string, string> say = line => "Speech/TextBox/Text = \"" + line;

                string shown = run.Run("wait 2", "show");
                Assert.Contains(say("Welcome, commander!"), shown);
                foreach (string tab in new[] { "Shop", "Upgrades", "Offers", "Stats" })
                    Assert.Contains("TabBar/BTN_" + tab + Locked, shown);
                // At the start only four slots are active; later merges raise this to 8 and then
                // to 12.
                Assert.Equal(4, stage.Slots.Count(s => s.gameObject.activeSelf));

                Assert.Contains(say("A supply crate has landed."), run.Run("click Speech", "wait 1", "show"));
                Assert.Equal(HandPointer.Actions.Press, crumbs.Hand.Action);
                Assert.IsType<EBox>(crumbs.Hand.Targets[0]);

                Assert.Contains(say("A tower!"), run.Run("tapat Crate(Clone)", "wait 3", "show"));
                shown = run.Run("click Speech", "wait 2", "show");
                Assert.Contains(say("One tower will not hold them."), shown);
                // After the second tower line, the shop tab button is no longer locked.
                Assert.DoesNotContain("BTN_Shop" + Locked, shown);
                Assert.Contains(say("Buy a tower"), run.Run("click BTN_Shop", "wait 1", "show"));
                Assert.Contains(say("Well done! Now close the shop."), run.Run("click ShopItem(Clone)", "wait 1", "click ShopItem(Clone)/BTN_Buy", "wait 1", "show"));
                Assert.Contains(say("Two towers of the same kind merge"), run.Run("click TAB_Shop/BTN_Close", "wait 2", "show"));
                Assert.Equal(HandPointer.Actions.Drag, crumbs.Hand.Action);

                // Merging the two starting towers and clicking through two speech lines brings up
                // the upgrades step.
                run.Run("dragto " + at(stage.Towers[0]) + " " + at(stage.Towers[1]), "wait 6", "click Speech", "wait 1", "click Speech", "wait 1");
                // Tapped away, the step comes again; meanwhile the upgrades are listed with their tab closed.
                shown = run.Run("tap 540 300", "wait 2", "show");
                Assert.Contains(say("Open the upgrades."), shown);
                Assert.DoesNotContain("[exception]", shown);
                Assert.Contains(say("Buy Crate Drop"), run.Run("click BTN_Upgrades", "wait 1", "show"));
                Assert.Contains(say("Crates now drop on their own."), run.Run("click Tech_CrateDrop(Clone)/BTN_Buy", "wait 2", "show"));
                // Buying Crate Drop is what sets the tech state's box interval to 12.
                Assert.Equal(12f, game.Technology.State.BoxInterval);

                // A tier 3 tower reveals more slots; the rank step needs a full rank (J16's merges:
                // the test starts one merge short).
                ETower a = game.ForceSpawnTower(1);
                // Merging the spawned type 1 tower with another of its type gives the tier 3 tower
                // that takes the active slots from 4 to 8.
                run.Run("click TAB_Upgrades/BTN_Close", "wait 2", "dragto " + at(a) + " " + at(stage.Towers.First(t => t != a && t.Type == a.Type)), "wait 6");
                Assert.Equal(8, stage.Slots.Count(s => s.gameObject.activeSelf));
                // 0.999 leaves the rank just short, so the merge of b and c completes it and
                // starts the rank step.
                game.Rank.LevelF = 0.999f;
                ETower b = game.ForceSpawnTower(0), c = game.ForceSpawnTower(0);
                Assert.Contains(say("You ranked up!"), run.Run("wait 1", "dragto " + at(b) + " " + at(c), "wait 3", "show"));
                Assert.Contains(say("Every rank lets you pick one bonus card."), run.Run("click BTN_Rank", "wait 1", "show"));
                Assert.Contains(say("Good choice!"), run.Run("click RankLine(Clone)/Bonus0", "wait 2", "show"));
                run.Run("click TAB_Rank/BTN_Close", "wait 3");
                Assert.Equal(12, stage.Slots.Count(s => s.gameObject.activeSelf));

                // A tower on stage 1 opens it; going there and back ends the tutorial.
                ETower d = game.ForceSpawnTower(5), e = game.ForceSpawnTower(5);
                run.Run("wait 1", "dragto " + at(d) + " " + at(e), "wait 3");
                // Merging two type 5 towers gives TowerId 6, which is placed on stage 1 as its
                // only tower.
                Assert.Equal(6, game.Earth.Stages[1].Towers.Single().Type.TowerId);
                Assert.Contains(say("A new stage!"), run.Run("click BTN_StageNext", "wait 3", "show"));
                Assert.Contains(say("Go back to the first stage"), run.Run("click Speech", "wait 1", "show"));
                shown = run.Run("click BTN_StagePrev", "wait 3", "show");
                Assert.Equal(Coordinator.TutorialFinishId, game.Coordinator.TutorialId);
                // With the tutorial over, nothing but BTN_StagePrev may still be locked.
                Assert.DoesNotContain(Locked, shown.Replace("BTN_StagePrev" + Locked, ""));
                Assert.DoesNotContain("Speech/TextBox", shown);
                Assert.Equal(HandPointer.Actions.Stop, crumbs.Hand.Action);

                // Later: stronger towers (two of tier 8, on stage 1) trigger a conversation of the loop.
                game.ForceSpawnTower(7);
                game.ForceSpawnTower(7);
                Assert.Contains(say("Our towers grow strong!"), run.Run("wait 6", "show"));
            }
        }
    }
}
