using DRARITEC.DormeNo.UI;
using Game.Tests;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewPlayerBootsToGladeWithTheQuestBriefing()
    {
        Engine.Start();
        Host.Program.Start();
        EngineHost.RunSeconds(21);

        var ui = Object.FindObjectOfType<UIController>();
        var gameplay = Assert.IsType<GameplayInterface>(ui.OpenedInterface);
        Assert.Equal("LOC_Glade", SceneManager.GetActiveScene().name);
        Assert.Equal("LOC_Glade", ui.QuestSystem.CurrentLocationName);
        Assert.True(gameplay.NpcWindow.IsBriefingVisible);
        Assert.Contains("berries", Host.Program.Show());
    }
}
