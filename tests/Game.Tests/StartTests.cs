/*
 * Boot tests for a new player. Boot starts the engine, boots the program and runs frames until the
 * gameplay interface shows its briefing. It then returns where the game state file lives under
 * that run's folder, whether or not the file exists yet. The quit test relies on that path to see
 * whether quitting wrote a save.
 */
using System.IO;
using System.Text;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.UI;
using Game.Tests;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityUi.Localization;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Boots until the gameplay interface shows the first briefing (at most a minute).
    /// </summary>
    internal static string Boot()
    {
        var folder = Engine.Start();
        Host.Program.Boot();
        var ui = Object.FindObjectOfType<UIController>();
        // At 30 frames a second, the 1800-frame cap comes to one minute.
        Engine.RunUntil(() => ui.OpenedInterface is GameplayInterface gameplay && gameplay.NpcWindow.IsBriefingVisible, 1800);
        return Path.Combine(folder, "persistent", "GameState.json");
    }

    [Fact]
    public void NewPlayerBootsToGladeWithTheQuestBriefing()
    {
        Boot();

        var ui = Object.FindObjectOfType<UIController>();
        var gameplay = Assert.IsType<GameplayInterface>(ui.OpenedInterface);
        Assert.Equal("LOC_Glade", SceneManager.GetActiveScene().name);
        Assert.Equal("LOC_Glade", ui.QuestSystem.CurrentLocationName);
        Assert.True(gameplay.NpcWindow.IsBriefingVisible);
        Assert.Contains("berries", Host.Program.Show());

        // A downloaded table naming a voice-over this build lacks: after a restart the briefing still hides.
        Localization.UpdateLocalizationFile(Encoding.UTF8.GetBytes(Resources.Load<TextAsset>("Localization/Localization").text.Replace("Vo_GladeQuest1", "Vo_NoSuch")));
        EngineHost.Reset();
        Host.Program.Boot();
        ui = Object.FindObjectOfType<UIController>();
        Engine.RunUntil(() => ui.OpenedInterface is GameplayInterface g && g.NpcWindow.IsBriefingVisible, 1800);
        // Fifteen seconds is enough for the briefing to hide even without its voice-over.
        EngineHost.RunSeconds(15);
        Assert.False(((GameplayInterface)ui.OpenedInterface).NpcWindow.IsBriefingVisible);
    }

    [Fact]
    public void QuitSavesTheGameStateUnlessDontSaveOnQuit()
    {
        var saved = Boot();
        EngineHost.Quit();
        Assert.Contains("\"LastOpenedLocation\": 0", File.ReadAllText(saved));

        var notSaved = Boot();
        // This is a static flag, so the finally block restores it for later tests.
        GameMain.DontSaveOnQuit = true;
        try
        {
            EngineHost.Quit();
        }
        finally
        {
            GameMain.DontSaveOnQuit = false;
        }
        // Boot started a new engine folder, so any file here could only come from this quit.
        Assert.False(File.Exists(notSaved));
    }
}
