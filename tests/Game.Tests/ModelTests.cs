/*
 * Exercises the game model's persistence and energy rules without booting a scene. NewGame starts
 * the engine and builds a GameModel over a file serializer, and OnInjected readies its GameState;
 * the save test shows that a second model built the same way reads back what the first one saved.
 * The album test runs the album serializer on its own, and the energy tests feed settings XML
 * through OnEnergySettingsLoaded, then drive Energy.UpdateEnergy by hand, either after backdating
 * LastUpdateTime or once per engine frame.
 */
using System;
using System.Linq;
using DRARITEC.Album;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.Model;
using DRARITEC.Model;
using DRARITEC.State;
using Game.Tests;
using UnityEngine;
using Xunit;

public class ModelTests
{
    /// <summary>
    /// Engine.Start must come first, and OnInjected must run before GameState is read, since each
    /// test uses the model right after this returns.
    /// </summary>
    private static GameModel NewGame()
    {
        Engine.Start();
        var model = new GameModel { StateSerializer = new FileStateSerializer() };
        model.OnInjected();
        return model;
    }

    [Fact]
    public void GameStateSurvivesSaveAndLoad()
    {
        var model = NewGame();
        // Making Tig the active character is what lets loaded.ActiveCharacter be checked after the
        // reload.
        model.ChangeCharacter(CharacterType.Tig);
        var tig = model.GetCharacterModelByType(CharacterType.Tig);
        tig.ChangeLocation(Locations.LOC_Winter, new Vector3(1.5f, 0, -2.25f));
        tig.Energy.Amount = 0.25f;
        model.GameState.LastOpenedLocation = Locations.LOC_Winter;
        model.GameState.Games.First(g => g.MiniGameType == MiniGame.Snakes).Score = 42;
        // The loaded time is compared with the original value rather than a literal, so the check
        // covers only the round trip.
        model.GameState.DiscountOfferInfo.StartTime = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        // The state is saved explicitly; the second model below has no Engine.Start between, so
        // its OnInjected reads this save.
        model.StateSerializer.Save(model.GameState);

        var loaded = new GameModel { StateSerializer = new FileStateSerializer() };
        loaded.OnInjected();

        Assert.Equal(Locations.LOC_Winter, loaded.GameState.LastOpenedLocation);
        Assert.Equal(CharacterType.Tig, loaded.ActiveCharacter.CharacterType);
        Assert.Equal(Locations.LOC_Winter, loaded.ActiveCharacter.Location);
        Assert.Equal(new Vector3(1.5f, 0, -2.25f), loaded.ActiveCharacter.Position);
        Assert.Equal(0.25f, loaded.ActiveCharacter.Energy.Amount);
        Assert.Equal(42, loaded.GameState.Games.First(g => g.MiniGameType == MiniGame.Snakes).Score);
        Assert.Equal(model.GameState.DiscountOfferInfo.StartTime, loaded.GameState.DiscountOfferInfo.StartTime);
        // Comparing counts catches characters dropped or duplicated by the reload.
        Assert.Equal(model.GameState.Characters.Count, loaded.GameState.Characters.Count);
    }

    [Fact]
    public void AlbumDataKeepsPackKindsThroughSaveAndLoad()
    {
        // Called only to start the engine; the model it returns is unused.
        NewGame();
        var serializer = new FileAlbumSerializer();
        // Nothing has been saved on a freshly started engine, so Load gives null.
        Assert.Null(serializer.Load());
        var data = new AlbumData();
        // Three pack subclasses go into one list; the type assertions after loading require the
        // serializer to restore each concrete type.
        data.StickerPacksStack.Add(new PremiumStickerPackData { IsPremium = true });
        data.StickerPacksStack.Add(new StaticStickerPackData { Stickers = new[] { "S001", "S002" } });
        data.StickerPacksStack.Add(new RandomStickerPackData());
        data.AllStickers.Add(new Sticker(new StickerData { Id = "S003", StickerType = StickerTypes.Golden }) { StickerState = StickerStates.Sticked });
        data.AlbumPrizes.Add(AlbumPrizes.Kino);
        data.DuplicatesProgress = 0.35f;
        serializer.Save(data);

        var loaded = new FileAlbumSerializer().Load();

        Assert.IsType<PremiumStickerPackData>(loaded.StickerPacksStack[0]);
        Assert.True(loaded.StickerPacksStack[0].IsPremium);
        Assert.Equal(new[] { "S001", "S002" }, Assert.IsType<StaticStickerPackData>(loaded.StickerPacksStack[1]).Stickers);
        Assert.IsType<RandomStickerPackData>(loaded.StickerPacksStack[2]);
        Assert.Equal("S003", loaded.AllStickers.Single().Data.Id);
        Assert.Equal(StickerTypes.Golden, loaded.AllStickers.Single().Data.StickerType);
        Assert.Equal(StickerStates.Sticked, loaded.AllStickers.Single().StickerState);
        Assert.Equal(AlbumPrizes.Kino, loaded.AlbumPrizes.Single());
        Assert.Equal(0.35f, loaded.DuplicatesProgress);
    }

    [Fact]
    public void SleepingCharacterRecoversOverTimeFromItsSettingsAndWakes()
    {
        var model = NewGame();
        // Mila recovers fully in 100 seconds: backdating 50 seconds adds about 0.5, and the range
        // leaves room for time spent running the test.
        model.OnEnergySettingsLoaded("<CharactersEnergySettings><Character Type=\"Mila\" TimeToFullRecover=\"100\" TimeToFullSpend=\"10\"/></CharactersEnergySettings>");
        var mila = model.GetCharacterModelByType(CharacterType.Mila);
        var wokeUp = 0;
        mila.WokeUp += _ => wokeUp++;
        // Draining the whole bar puts the character to sleep.
        mila.Energy.Add(-1f);
        Assert.True(mila.IsSleeping);

        mila.Energy.LastUpdateTime = DateTime.UtcNow.AddSeconds(-50);
        mila.Energy.UpdateEnergy();
        Assert.InRange(mila.Energy.Amount, 0.49f, 0.52f);
        Assert.True(mila.IsSleeping);

        // Another 60 seconds would take 0.5 past 1; the amount stops at 1, and waking raises
        // WokeUp exactly once.
        mila.Energy.LastUpdateTime = DateTime.UtcNow.AddSeconds(-60);
        mila.Energy.UpdateEnergy();
        Assert.Equal(1f, mila.Energy.Amount);
        Assert.False(mila.IsSleeping);
        Assert.Equal(1, wokeUp);
    }

    [Fact]
    public void ActiveCharacterSpendsEnergyOnlyWhilePlayingAndFallsAsleepAtZero()
    {
        var model = NewGame();
        // With a one-second spend time, forty frames while playing must drain the full bar.
        model.OnEnergySettingsLoaded("<CharactersEnergySettings><Character Type=\"Leo\" TimeToFullRecover=\"100\" TimeToFullSpend=\"1\"/></CharactersEnergySettings>");
        model.ChangeCharacter(CharacterType.Leo);
        var leo = model.ActiveCharacter;
        var fellAsleep = 0;
        leo.FallenAsleep += _ => fellAsleep++;

        // While paused, forty frames of updates leave the energy at 1.
        model.Pause();
        for (var i = 0; i < 40; i++)
        {
            EngineHost.RunFrames(1);
            leo.Energy.UpdateEnergy();
        }
        Assert.Equal(1f, leo.Energy.Amount);

        model.Play();
        for (var i = 0; i < 40; i++)
        {
            EngineHost.RunFrames(1);
            leo.Energy.UpdateEnergy();
        }
        Assert.True(leo.IsSleeping);
        Assert.True(leo.Energy.Amount < 0.01f);
        // Reaching zero raises FallenAsleep only once.
        Assert.Equal(1, fellAsleep);
    }
}
