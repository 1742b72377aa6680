/*
 * Tests how time away from the game turns into scraps. BootWithTowers starts a game with two
 * forced towers and five seconds of play, and can buy the idle-collect technology. ComeBackAfter
 * moves the game's UpdateTime stamp back by a span and calls UpdateTimePassed(true) so the game
 * simulates the gap, then returns how much resource 0 changed. Two tests check SimTime slicing and
 * deferred income directly. The rest go through that catch-up path and through dtime, the game's
 * simulated clock, to check the idle window, the 31-day cap and a clock set backwards.
 */
using System;
using UnityEngine;
using Xunit;

public class IdleIncomeTests
{
    static GameRunner BootWithTowers(bool idleCollector)
    {
        GameRunner run = GameRunner.Boot();
        run.Game.ForceSpawnTower(0);
        run.Game.ForceSpawnTower(1);
        run.Run("wait 5");
        if (idleCollector)
            run.Game.Technology.NotifyPurchased(run.Game.Action.Tech_IdleCollect);
        return run;
    }

    /// <summary>Comes back after the given time away; gives the scraps paid at once.</summary>
    static float ComeBackAfter(Game game, TimeSpan away)
    {
        float before = game.Resources[0].Amount;
        // A stamp in the past makes the next update see the span as elapsed wall time; a negative
        // span puts the stamp in the future instead.
        game.UpdateTime = DateTime.UtcNow - away;
        game.UpdateTimePassed(true);
        return game.Resources[0].Amount - before;
    }

    [Fact]
    public void SliceTakesAtMostItsDurationFromTheFrontOfTheSpan()
    {
        SimTime span = new SimTime(null, SimTime.IncomeTypes.Delivered) { OldTime = 10, NewTime = 110 };

        // Slice takes at most its length from the front of the span and moves the span's start
        // forward: from [10,110], Slice(30) gives [10,40] and leaves [40,110]. The slice can carry
        // its own income type.
        SimTime first = span.Slice(30, SimTime.IncomeTypes.Deferred);
        SimTime rest = span.Slice(float.MaxValue);
        // The span was used up by the previous slice, so even a 6-second slice has zero length.
        SimTime empty = span.Slice(6);

        Assert.Equal(new[] { 10.0, 40.0 }, new[] { first.OldTime, first.NewTime });
        Assert.Equal(SimTime.IncomeTypes.Deferred, first.IncomeType);
        Assert.Equal(new[] { 40.0, 110.0 }, new[] { rest.OldTime, rest.NewTime });
        Assert.Equal(SimTime.IncomeTypes.Delivered, rest.IncomeType);
        Assert.Equal(0.0, empty.DT);
    }

    [Fact]
    public void DeferredSlicesHoldIncomeNoneSlicesDropItAndPullAddsItUp()
    {
        SimTime idle = new SimTime(null, SimTime.IncomeTypes.Deferred);
        SimTime none = new SimTime(null, SimTime.IncomeTypes.None);
        SimTime total = new SimTime(null, SimTime.IncomeTypes.Delivered);

        // The Deferred slice keeps both deliveries, while the None slice's 99 scraps must never
        // reach the total pulled below.
        idle.Deliver(new ResourceSet(Currency.Standard, 40), null);
        idle.Deliver(new ResourceSet(Currency.Prestige, 2), null);
        none.Deliver(new ResourceSet(Currency.Standard, 99), null);
        total.PullResources(idle);
        total.PullResources(none);

        Assert.Equal(40f, total.DeferredIncomeStd.Amount);
        Assert.Equal(2f, total.DeferredIncomePrest.Amount);
        Assert.Equal(0f, total.DeferredIncomePrem.Amount);
    }

    [Fact]
    public void TimeAwayEarnsOnlyWithinTheIdleCollectWindow()
    {
        using (GameRunner run = BootWithTowers(false))
        {
            Game game = run.Game;
            // Without the technology, ten minutes away pays nothing.
            Assert.Equal(0f, ComeBackAfter(game, TimeSpan.FromMinutes(10)));

            game.Technology.NotifyPurchased(game.Action.Tech_IdleCollect);
            Assert.Equal(30f, game.Technology.State.IdleCollectDuration);
            float tenMinutes = ComeBackAfter(game, TimeSpan.FromMinutes(10));
            float window = ComeBackAfter(game, TimeSpan.FromMinutes(30));
            float fiveHours = ComeBackAfter(game, TimeSpan.FromHours(5));

            Assert.True(tenMinutes > 0f);
            // 30 minutes pays three times what 10 minutes pays, so income grows linearly inside
            // the window. Five hours pays the same as 30 minutes, so the window caps it.
            Assert.Equal(3f, window / tenMinutes, 1);
            Assert.Equal(1f, fiveHours / window, 2);
        }
    }

    [Fact]
    public void IdleDialogHintsAtAnAffordableUpgradeWhenTheWholeWindowWasUsed()
    {
        using (GameRunner run = BootWithTowers(true))
        {
            run.Game.Resources[0].Amount = 1e6f;
            for (int i = 0; i < 8; i++)
            {
                ComeBackAfter(run.Game, TimeSpan.FromMinutes(30 + i));
                // Each return, from 30 to 37 minutes away, uses the whole window, and a million
                // scraps makes an upgrade affordable. So the dialog must show the hint each time;
                // the \\n is a literal backslash-n in the dump.
                Assert.Contains("while away!\\nUpgrade scrap collectors for more\"", run.Run("wait 1", "show"));
            }
        }
    }

    [Fact]
    public void TimeAwayIsCappedAtThirtyOneDays()
    {
        using (GameRunner run = BootWithTowers(false))
        {
            double before = run.Game.dtime;
            ComeBackAfter(run.Game, TimeSpan.FromDays(40));

            // 40 days away advances dtime by 31 days' worth of seconds, to one decimal place.
            Assert.Equal(TimeSpan.FromDays(31).TotalSeconds, run.Game.dtime - before, 1);
        }
    }

    [Fact]
    public void ClockSetBackSimulatesOneFrameAndPullsTheStampToOneDayAhead()
    {
        using (GameRunner run = BootWithTowers(false))
        {
            double before = run.Game.dtime;
            ComeBackAfter(run.Game, TimeSpan.FromDays(-3));

            // A stamp three days in the future counts as a clock set back. dtime moves by just one
            // frame, and UpdateTime is reset to one day after now, to the nearest minute.
            Assert.Equal(Time.deltaTime, run.Game.dtime - before, 4);
            Assert.Equal(0, (run.Game.UpdateTime - DateTime.UtcNow - TimeSpan.FromDays(1)).TotalMinutes, 0);
        }
    }
}
