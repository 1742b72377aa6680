using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SerializerTests
{
    static List<string> TowersBySlot(Game game)
    {
        List<string> towers = new List<string>();
        foreach (ESlot slot in ((SSlotted)game.Earth.Stages[0]).Slots)
            towers.Add(slot.name + ":" + (slot.BoundItem is ETower ? ((ETower)slot.BoundItem).Type.TowerId.ToString() : "-"));
        return towers;
    }

    /// <summary>Save times keep whole seconds.</summary>
    static long Seconds(DateTime time)
    {
        return time.Ticks / TimeSpan.TicksPerSecond;
    }

    [Fact]
    public void LoadingASavedGameGivesBackItsValues()
    {
        byte[] data;
        List<string> towers;
        GameMeta meta = new GameMeta();
        using (GameRunner run = GameRunner.Boot())
        {
            Game game = run.Game;
            TechItem discount = game.Technology.GetItem("TowerDiscount");
            game.Technology.NotifyPurchased(discount);
            game.Technology.NotifyPurchased(discount);
            game.ForceSpawnTower(0);
            game.ForceSpawnTower(2);
            game.Rank.LevelF = 3.5f;
            game.Stats.PrestigeCount = 2;
            run.Run("wait 1");
            towers = TowersBySlot(game);
            game.Resources[0].Amount = 12345f;
            game.Resources[1].Amount = 67f;
            game.Resources[2].Amount = 8f;
            Serializer writer = new Serializer(Game.SerialVersion);
            Game.Serialize(writer, game, ref meta);
            data = writer.ToArray();
        }

        using (GameRunner run = GameRunner.Boot())
        {
            Game game = run.Game;
            GameMeta read = new GameMeta();
            Game.Serialize(new Serializer(data), game, ref read);

            Assert.Equal(new[] { 12345f, 67f, 8f }, new float[] { game.Resources[0].Amount, game.Resources[1].Amount, game.Resources[2].Amount });
            Assert.Equal(2, game.Technology.GetItem("TowerDiscount").PurchaseCount);
            Assert.Equal(0.81f, game.Technology.State.TowerCostFactor, 4);
            Assert.Equal(towers, TowersBySlot(game));
            Assert.Equal(3.5f, game.Rank.LevelF);
            Assert.Equal(2, game.Stats.PrestigeCount);
            Assert.Equal(Seconds(meta.UpdateTime), Seconds(game.UpdateTime));
            Assert.Equal(meta.ChannelId, read.ChannelId);
        }
    }

    [Fact]
    public void ASaveReadWithoutAGameGivesItsMeta()
    {
        byte[] data;
        GameMeta written = new GameMeta();
        using (GameRunner run = GameRunner.Boot())
        {
            run.Game.Resources[0].Amount = 5000f;
            run.Game.Resources[1].Amount = 12f;
            run.Game.Stats.ActiveGameTime = TimeSpan.FromMinutes(90);
            Serializer writer = new Serializer(Game.SerialVersion);
            Game.Serialize(writer, run.Game, ref written);
            data = writer.ToArray();
        }

        GameMeta meta = new GameMeta();
        Game.Serialize(new Serializer(data), null, ref meta);

        Assert.Equal(Game.SerialVersion, meta.SerialVersion);
        Assert.Equal(SystemInfo.deviceModel, meta.DeviceName);
        Assert.Equal(new[] { 5000f, 12f }, new[] { meta.Resource_Standard, meta.Resource_Premium });
        Assert.Equal(Seconds(written.UpdateTime), Seconds(meta.UpdateTime));
        Assert.Equal(TimeSpan.FromMinutes(90), meta.PlayTime);
    }
}
