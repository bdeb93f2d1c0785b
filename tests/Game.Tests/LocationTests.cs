using System;
using System.Linq;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.UI;
using DRARITEC.Model;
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

    private static GameObject Find(string name) =>
        Object.FindObjectsOfType<Transform>().First(t => t.name == name && t.gameObject.activeInHierarchy).gameObject;

    private static GameObject Touch() =>
        Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == "TouchGameInput" && t.gameObject.activeInHierarchy)?.gameObject;

    private static void RunUntil(Func<bool> done)
    {
        for (var frame = 0; frame < 900 && !done(); frame++)
        {
            EngineHost.RunFrames(1);
        }
        Assert.True(done());
    }

    /// <summary>Hides the briefing, then drags a finger from the screen's centre, the way a player walks.</summary>
    private static void Walk(float dx, float dy, int times)
    {
        if (((GameplayInterface)Ui.OpenedInterface).NpcWindow.IsBriefingVisible)
        {
            EngineHost.Tap(Find("NpcButton"));
        }
        RunUntil(() => Touch() != null);
        var center = new Vector2(Screen.width / 2, Screen.height / 2);
        for (var i = 0; i < times && Touch() != null; i++)
        {
            EngineHost.Drag(Touch(), center, center + new Vector2(dx, dy), 10);
        }
    }

    private static bool Loaded(string scene) =>
        SceneManager.GetActiveScene().name == scene && Ui.OpenedInterface is GameplayInterface && !Ui.IsSceneLoading;

    [Fact]
    public void WalkingThroughTheGladeExitLoadsTheForestAndTheMapTakesThePlayerBack()
    {
        StartTests.Boot();
        Walk(300, 0, 5);
        RunUntil(() => Loaded("LOC_Forest"));
        Assert.Equal(Locations.LOC_Forest, Model.GameState.LastOpenedLocation);
        Assert.Equal(Locations.LOC_Forest, Model.ActiveCharacter.Location);

        EngineHost.RunSeconds(2);
        EngineHost.Tap(Find("MapButton"));
        EngineHost.RunSeconds(1);
        Assert.True(Find("LOC_Glade").GetComponent<ButtonListener>().enabled);
        EngineHost.Tap(Find("LOC_Glade"));
        RunUntil(() => Loaded("LOC_Glade"));
        Assert.Equal(Locations.LOC_Glade, Model.GameState.LastOpenedLocation);
    }
}
