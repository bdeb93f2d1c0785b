/*
 * Plays the game from the boot scene through the engine host. The tests check travel between
 * locations, walking by drag, tapping objects and characters, the sleeping character's carousel,
 * the quests, the discount offer's timers and the state kept across restarts. The helpers find
 * active objects by name, walk by dragging on the touch input and restart over the same data
 * folder. RunUntil fails the test when its condition doesn't hold within 900 frames by default.
 * RunUntilClock waits on the real clock instead.
 */
using System;
using System.Linq;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.UI;
using DRARITEC.Model;
using Game.Tests;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Travel, walking, the active character, the offers and the saved state, played from the boot
/// scene through the host.
/// </summary>
public class LocationTests
{
    private static UIController Ui => Object.FindObjectOfType<UIController>();

    private static GameModel Model => Ui.GameModel;

    /// <summary>
    /// Takes the first active object with that name; First throws when there is none, which fails
    /// the test at that point.
    /// </summary>
    private static GameObject Find(string name) =>
        Object.FindObjectsOfType<Transform>().First(t => t.name == name && t.gameObject.activeInHierarchy).gameObject;

    /// <summary>
    /// Returns null while the touch input object is missing or inactive, which ends Walk's loop
    /// early.
    /// </summary>
    private static GameObject Touch() =>
        Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == "TouchGameInput" && t.gameObject.activeInHierarchy)?.gameObject;

    private static void RunUntil(Func<bool> done, int frames = 900) => Assert.True(Engine.RunUntil(done, frames));

    /// <summary>Hides the briefing, then drags a finger away from the screen's centre, the way a player walks.</summary>
    private static void Walk(float dx, float dy, int times)
    {
        if (((GameplayInterface)Ui.OpenedInterface).NpcWindow.IsBriefingVisible)
        {
            EngineHost.Tap(Find("NpcButton"));
        }
        RunUntil(() => Touch() != null);
        // Screen.width / 2 is integer division done before the value becomes a float, so an odd
        // width rounds down.
        var center = new Vector2(Screen.width / 2, Screen.height / 2);
        for (var i = 0; i < times && Touch() != null; i++)
        {
            // Each pass drags from half the offset to the full offset. For example, a dx of 300
            // drags from centre + 150 to centre + 300 horizontally.
            EngineHost.Drag(Touch(), center + new Vector2(dx, dy) / 2, center + new Vector2(dx, dy), 10);
        }
    }

    /// <summary>
    /// Single throws unless exactly one view has that type; the Rest child under Graphics is the
    /// object tapped for a resting character.
    /// </summary>
    private static GameObject Resting(CharacterType type) =>
        Object.FindObjectsOfType<DRARITEC.DormeNo.View.CharacterView>().Single(c => c.CharacterType == type).transform.Find("Graphics/Rest").gameObject;

    /// <summary>
    /// The scene must be the active one, the gameplay interface must be open and no scene load may
    /// still be running.
    /// </summary>
    private static bool Loaded(string scene) =>
        SceneManager.GetActiveScene().name == scene && Ui.OpenedInterface is GameplayInterface && !Ui.IsSceneLoading;

    [Fact]
    public void WalkingThroughTheGladeExitLoadsTheForestAndTheMapTakesThePlayerBack()
    {
        StartTests.Boot();
        var log = Engine.CaptureLog();
        // Five drags to the right take the active character from the glade through its exit.
        Walk(300, 0, 5);
        RunUntil(() => Loaded("LOC_Forest"));
        Assert.DoesNotContain(log, line => line.Contains("Exception"));
        // Both the saved last location and the character's own location must move to the forest.
        Assert.Equal(Locations.LOC_Forest, Model.GameState.LastOpenedLocation);
        Assert.Equal(Locations.LOC_Forest, Model.ActiveCharacter.Location);

        EngineHost.RunSeconds(2);
        EngineHost.Tap(Find("MapButton"));
        EngineHost.RunSeconds(1);
        // The glade's ButtonListener must be enabled on the map before it is tapped.
        Assert.True(Find("LOC_Glade").GetComponent<ButtonListener>().enabled);
        EngineHost.Tap(Find("LOC_Glade"));
        RunUntil(() => Loaded("LOC_Glade"));
        Assert.Equal(Locations.LOC_Glade, Model.GameState.LastOpenedLocation);
    }

    private static void BootAndWalkToTheForest()
    {
        StartTests.Boot();
        Walk(300, 0, 5);
        RunUntil(() => Loaded("LOC_Forest"));
        EngineHost.RunSeconds(2);
    }

    [Fact]
    public void TheForestsExitShowsItsCharacterAsksForTheMinigameAndCancelSendsTheCharacterBack()
    {
        BootAndWalkToTheForest();
        // A second walk right in the forest reaches its exit. That opens the character popup and
        // the minigame request without leaving the scene.
        Walk(300, 0, 5);
        Assert.NotNull(Object.FindObjectOfType<BuddyPopUp>());
        Assert.NotNull(Object.FindObjectOfType<ChallengeWindow>());
        Assert.Equal("LOC_Forest", SceneManager.GetActiveScene().name);

        EngineHost.Tap(Object.FindObjectOfType<ChallengeWindow>().transform.Find("Cancel").gameObject);
        EngineHost.RunSeconds(1);
        var gate = Find("ExitToGlade");
        // Cancel must leave the character outside the gate's SphereCollider radius, and no pass
        // flag may be saved for the glade-forest crossing.
        Assert.True(Vector3.Distance(gate.transform.position, Model.ActiveCharacter.Position) > gate.GetComponent<SphereCollider>().radius);
        Assert.False(PlayerPrefs.HasKey("BetweenGladeAndForestIsPassed"));

        Walk(300, 0, 5);
        // Walking to the exit again reopens the request, and Confirm loads the Labyrinth_Leo
        // scene.
        EngineHost.Tap(Object.FindObjectOfType<ChallengeWindow>().transform.Find("Confirm").gameObject);
        RunUntil(() => SceneManager.GetActiveScene().name == "Labyrinth_Leo");
    }

    [Fact]
    public void TheGuestPortalOffersItsUnboughtCharacterAndLeadsNowhere()
    {
        StartTests.Boot();
        // The restarted program reads the TreeIsFallen pref written here.
        PlayerPrefs.SetInt("TreeIsFallen", 1);
        Restart();
        EngineHost.RunSeconds(20);
        EngineHost.Tap(Find("GuestPortal"));
        EngineHost.RunSeconds(1);
        // There must be exactly one BuyCharacter window, and it must be the Martik offer.
        var offer = Object.FindObjectsOfType<BuyCharacter>().Single();
        Assert.Equal("MartikOfferWindow(Clone)", offer.name);

        EngineHost.Tap(offer.transform.Find("Close").gameObject);
        EngineHost.RunSeconds(3);
        Assert.True(Loaded("LOC_Glade"));
        Assert.False(DRARITEC.DormeNo.SpawnPoints.CustomSpawnPoint.IsUsingCustomSpawnPoint);
    }

    [Fact]
    public void DraggingWalksTheActiveCharacterAndTappingAnObjectUsesIt()
    {
        StartTests.Boot();
        EngineHost.RunSeconds(20);
        var leo = Object.FindObjectsOfType<DRARITEC.DormeNo.View.CharacterView>().Single(c => c.Model.IsActive);
        var start = leo.transform.position;
        Walk(-300, 0, 3);
        EngineHost.RunSeconds(1);

        // Three drags left must move the view more than 1 unit to the left, and the model's
        // position must follow it to within 1 unit.
        Assert.True(leo.transform.position.x < start.x - 1);
        Assert.True(Vector3.Distance(leo.transform.position, Model.ActiveCharacter.Position) < 1);

        var berry = Find("Berry").transform.Find("Graphics").gameObject;
        Assert.True(berry.activeSelf);
        EngineHost.Tap(Find("Berry"));
        EngineHost.RunSeconds(1);
        Assert.False(berry.activeSelf);
    }

    [Fact]
    public void TheSleepingCharactersMotherCallsAndTheCarouselChoosesTheNext()
    {
        StartTests.Boot();
        // With Leo's energy near zero, the mother-calling window must appear within 900 frames,
        // with Leo asleep, Leo's icon shown and the Vo_MotherCalling group playing.
        Model.ActiveCharacter.Energy.Amount = 0.02f;
        RunUntil(() => Object.FindObjectOfType<MotherCallingWindow>() != null);
        Assert.True(Model.GetCharacterModelByType(CharacterType.Leo).IsSleeping);
        Assert.Equal("Leo", Find("characterUIIcon").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Contains(DarkTonic.MasterAudio.MasterAudio.GrabGroup("Vo_MotherCalling").groupVariations, v => v.IsPlaying);
        RunUntil(() => Object.FindObjectOfType<SelectCharacterWindow>() != null);
        EngineHost.RunSeconds(1);
        var carousel = Object.FindObjectOfType<SelectCharacterWindow>().transform;
        Assert.False(carousel.Find("Close").gameObject.activeSelf);
        // The carousel can't be closed, and its Sleep timer reads 00:59 and some seconds.
        Assert.Matches(@"^00:59:\d\d$", carousel.Find("Sleep/Timer").GetComponent<UnityEngine.UI.Text>().text);

        // With Tig selected, Choose is hidden and Buy is shown.
        Host.Program.Run("tap Tig/Select");
        EngineHost.RunSeconds(1);
        Model.GetCharacterModelByType(CharacterType.Leo).Energy.Add(1f);
        EngineHost.RunSeconds(1);
        Assert.False(carousel.Find("Choose").gameObject.activeSelf);
        Assert.True(carousel.Find("Buy").gameObject.activeSelf);

        Host.Program.Run("tap Kino/Select");
        EngineHost.RunSeconds(1);
        Host.Program.Run("tap Collect");
        EngineHost.RunSeconds(1);
        Host.Program.Run("tap AlbumOfferWindow/Close");
        EngineHost.RunSeconds(1);

        EngineHost.Tap(Find("Yara").transform.Find("Select").gameObject);
        EngineHost.RunSeconds(1);
        EngineHost.Tap(Find("Choose"));
        EngineHost.RunSeconds(3);

        // The switch must reach the model, the saved last active character and the location's
        // view, and it must close the carousel.
        Assert.Equal(CharacterType.Yara, Model.ActiveCharacter.CharacterType);
        Assert.Equal(CharacterType.Yara, Model.GameState.LastActiveCharacter);
        Assert.Equal(CharacterType.Yara, Object.FindObjectOfType<DRARITEC.DormeNo.View.LocationView>().ActiveCharacterView.CharacterType);
        Assert.Null(Object.FindObjectOfType<SelectCharacterWindow>());
    }

    [Fact]
    public void FiveHoursAfterTheForestsLineItsRandomQuestIsOfferedAndCompletes()
    {
        BootAndWalkToTheForest();
        EngineHost.Tap(Find("Berry"));
        EngineHost.RunSeconds(1);
        Assert.True(PlayerPrefs.HasKey("LOC_ForestQuestsCompleted"));

        const string loadTime = "LOC_ForestQuestsLastLoadTime";
        // Parses the saved load time and writes it back five hours earlier in the current
        // culture's format, so the restarted program counts five hours as passed.
        PlayerPrefs.SetString(loadTime, DateTime.Parse(PlayerPrefs.GetString(loadTime)).AddHours(-5).ToString());
        Restart();
        // The restart must store a random quest under LOC_ForestQuests. Tapping Berry and running
        // "drag Water 187 0" must complete it, which removes the key.
        RunUntil(() => PlayerPrefs.HasKey("LOC_ForestQuests"));
        Host.Program.Run("tap Berry");
        Host.Program.Run("drag Water 187 0");
        EngineHost.RunSeconds(1);
        Assert.False(PlayerPrefs.HasKey("LOC_ForestQuests"));
    }

    /// <summary>
    /// After a restart the active character's own rest zone is off: a drag from it walks it and a
    /// tap on the resting character just behind it opens that one's window.
    /// </summary>
    [Fact]
    public void AfterARestartTheActiveCharactersZoneLetsDragsAndTapsThrough()
    {
        StartTests.Boot();
        PlayerPrefs.SetInt("TreeIsFallen", 1);
        Restart();
        EngineHost.RunSeconds(20);
        // The character behind is the one whose x is exactly 1.5 or -1.5, and tapping it must open
        // one window.
        var behind = Object.FindObjectsOfType<DRARITEC.DormeNo.View.CharacterView>().First(c => Mathf.Abs(c.transform.position.x) == 1.5f);
        EngineHost.Tap(behind.gameObject);
        EngineHost.RunSeconds(1);
        Assert.Equal(1, Ui.OpenedWindowsCnt);

        Ui.CloseAllWindows();
        EngineHost.RunSeconds(1);
        // With the windows closed, a drag that starts on Leo must still walk it, leaving
        // Leo(Clone) more than 1 unit from the origin.
        Host.Program.Run("drag Leo -300 0");
        EngineHost.RunSeconds(1);
        Assert.True(Vector3.Distance(Vector3.zero, Find("Leo(Clone)").transform.position) > 1);
    }

    /// <summary>Quits (saving) and starts the program again over the same data.</summary>
    private static void Restart()
    {
        EngineHost.Quit();
        Host.Program.Start();
        // This is Loaded's check without the scene name, so it accepts whichever location the
        // saved state resumes in.
        RunUntil(() => Ui.OpenedInterface is GameplayInterface && !Ui.IsSceneLoading);
    }

    [Fact]
    public void UnlockedDiscountOfferOpensOnTheNextStartAndItsCountdownButtonReopensIt()
    {
        StartTests.Boot();
        EngineHost.Tap(Find("DebugUnlockDiscountOffer"));
        Restart();
        RunUntil(() => Object.FindObjectOfType<DiscountOfferWindow>() != null);
        EngineHost.RunSeconds(1);
        // The shown UI must include the window's $0.99 price, and the offer must have a start time
        // and not be in cooldown.
        Assert.Contains("DiscountOfferWindow(Clone)/price: $0.99", Host.Program.Show());
        Assert.False(Model.GameState.DiscountOfferInfo.InCooldown);
        Assert.NotEqual(DateTime.MinValue, Model.GameState.DiscountOfferInfo.StartTime);

        try
        {
            EngineHost.Tap(Object.FindObjectOfType<DiscountOfferWindow>().transform.Find("Close").gameObject);
            EngineHost.RunSeconds(1);
            Assert.Null(Object.FindObjectOfType<DiscountOfferWindow>());
            // After closing, the button's countdown reads 23:59:5x, which is within ten seconds of
            // 24 hours.
            Assert.Matches(@"^23:59:5\d$", Find("DiscountOffer").GetComponentInChildren<UnityEngine.UI.Text>().text);

            EngineHost.Tap(Find("DiscountOffer").transform.Find("Button").gameObject);
            EngineHost.RunSeconds(1);
            Assert.NotNull(Object.FindObjectOfType<DiscountOfferWindow>());
        }
        finally
        {
            // IsShowOfferOnStart is static and outlives this test, so it is set back to true even
            // when an assert fails.
            OfferController.IsShowOfferOnStart = true;
        }
    }

    [Fact]
    public void StateSavedWhenTheAppGoesToTheBackgroundIsWhereTheNextStartResumes()
    {
        StartTests.Boot();
        EngineHost.RunSeconds(20);
        Walk(-300, 0, 3);
        EngineHost.RunSeconds(1);
        var walked = Model.ActiveCharacter.Position;
        Assert.True(walked.x < -1);

        // No Quit follows, so the state that is resumed must have been saved by the pause itself.
        EngineHost.Pause(true);
        Host.Program.Start();
        RunUntil(() => Loaded("LOC_Glade"));

        var view = Object.FindObjectOfType<DRARITEC.DormeNo.View.LocationView>().ActiveCharacterView;
        Assert.Equal(CharacterType.Leo, view.CharacterType);
        // The next start must resume in the glade, with Leo's view within 0.01 of the position it
        // walked to.
        Assert.True(Vector3.Distance(walked, view.transform.position) < 0.01f);
    }

    /// <summary>
    /// Restarts 1 s into a 4 s offer and again 1 s into its 4 s flashing: the button flashes from
    /// the offer's end and the offer stops at its end plus ExtraLife, counted from its start.
    /// </summary>
    [Fact]
    public void ResumedDiscountOfferFlashesAndStopsOnItsOwnSchedule()
    {
        StartTests.Boot();
        EngineHost.Tap(Find("DebugUnlockDiscountOffer"));
        // A Life and ExtraLife of 4 s each put the offer's end at start + 4 s and its stop at
        // start + 8 s.
        Model.GameState.DiscountOfferInfo.Life = 4;
        Model.GameState.DiscountOfferInfo.ExtraLife = 4;
        Restart();
        var start = Model.GameState.DiscountOfferInfo.StartTime;
        Assert.NotEqual(DateTime.MinValue, start);

        // Restarts 1 s in. At 4.3 s the offer has ended, so within the steps 0.1 + 0.2 + 0.2 + 0.2
        // = 0.7 s the flashing must hide the timer; the steps run one by one until one finds it
        // hidden.
        RunUntilClock(start.AddSeconds(1));
        Restart();
        RunUntilClock(start.AddSeconds(4.3));
        Assert.Contains(new[] { 0.1f, 0.2f, 0.2f, 0.2f }, step => { EngineHost.RunSeconds(step); return !Find("DiscountOffer").transform.Find("Timer").gameObject.activeSelf; });

        // Restarts 5 s in, which is 1 s into the 4 s flashing. At 8.3 s, past start + 8 s, the
        // offer must be in cooldown with its button hidden.
        RunUntilClock(start.AddSeconds(5));
        Restart();
        RunUntilClock(start.AddSeconds(8.3));
        EngineHost.RunFrames(2);
        Assert.True(Model.GameState.DiscountOfferInfo.InCooldown);
        Assert.False(Object.FindObjectOfType<GameplayInterface>().DiscountOfferGo.activeSelf);
    }

    /// <summary>Runs frames until the real clock, which the offer's timers follow, passes the time.</summary>
    private static void RunUntilClock(DateTime utc)
    {
        while (DateTime.UtcNow < utc)
        {
            // A 10 ms sleep follows each frame so the wall clock moves between frames. When the
            // time has already passed, no frame runs.
            EngineHost.RunFrames(1);
            System.Threading.Thread.Sleep(10);
        }
    }

    [Fact]
    public void TappingARestingCharacterOffersTheAlbumOrAsksToConfirmIt()
    {
        StartTests.Boot();
        PlayerPrefs.SetInt("TreeIsFallen", 1);
        Restart();
        EngineHost.RunSeconds(20);
        EngineHost.Tap(Resting(CharacterType.Kino));
        EngineHost.RunSeconds(1);
        // Tapping the resting Kino offers the album, and the offer is closed without buying.
        Assert.NotNull(Object.FindObjectOfType<AlbumOfferWindow>());
        EngineHost.Tap(Object.FindObjectOfType<AlbumOfferWindow>().transform.Find("Close").gameObject);
        EngineHost.RunSeconds(1);

        EngineHost.Tap(Resting(CharacterType.Yara));
        EngineHost.RunSeconds(1);
        // Tapping the resting Yara asks for confirmation, and Leo stays active until Confim is
        // tapped.
        Assert.Equal(CharacterType.Leo, Model.ActiveCharacter.CharacterType);
        EngineHost.Tap(Object.FindObjectOfType<ConfimWindow>().transform.Find("Confim").gameObject);
        EngineHost.RunSeconds(3);

        Assert.Equal(CharacterType.Yara, Model.ActiveCharacter.CharacterType);
        Assert.Equal(CharacterType.Yara, Object.FindObjectOfType<DRARITEC.DormeNo.View.LocationView>().ActiveCharacterView.CharacterType);
        Assert.Null(Object.FindObjectOfType<ConfimWindow>());
    }
}
