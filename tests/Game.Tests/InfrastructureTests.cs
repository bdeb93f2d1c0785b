/*
 * Covers three separate pieces. The first is the scene-object container filling a UIController
 * through a ring of singletons that depend on each other. The second is a one-shot animation
 * effect that ends when its Animator leaves the Action state. The third is quest text taken from a
 * downloaded localization table by device language, with fallbacks.
 */
using System.Text;
using DRARITEC.Album;
using DRARITEC.Banner;
using DRARITEC.Config;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.Quest;
using DRARITEC.DormeNo.UI;
using DRARITEC.Model;
using DRARITEC.State;
using DRARITEC.TimeManagement;
using DRARITEC.UI;
using DRARITEC.Zalravio.Animation;
using Game.Tests;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;
using UnityUi.Localization;
using Xunit;

public class InfrastructureTests
{
    [Fact]
    public void BuildUpFillsSceneObjectThroughSingletonsThatDependOnIt()
    {
        Engine.Start();
        var builder = new SceneObjectBuilder();
        var go = new GameObject("UIController");
        // Unity holds back Awake for a component added to an inactive object, so the test calls
        // BuildUp itself once everything is registered.
        go.SetActive(false);
        var ui = go.AddComponent<UIController>();
        // UIController -> IInAppPurchases -> AlbumState -> PurchaseProcessor -> IInAppPurchases, and
        // InAppPurchases and AlbumState ask for the UIController again.
        builder.RegisterInstance<BaseUiController>(ui)
            .RegisterSingleton<IInAppPurchases, InAppPurchases>()
            .RegisterSingleton<AlbumState>()
            .RegisterSingleton<PurchaseProcessor>()
            .RegisterSingleton<ICurrentTimeProvider, CurrentTimeProvider>()
            .RegisterSingleton<IAlbumSerializer, FileAlbumSerializer>()
            .RegisterInstance<GameModel>(null)
            .RegisterInstance<QuestSystem>(null)
            .RegisterInstance<BannerManager>(null)
            .RegisterInstance<RemoteConfigSystem>(null)
            .RegisterInstance<InAppSettings>(null)
            .RegisterInstance<AlbumSettings>(null);

        // BuildUp has to resolve the ring. The asserts below check that each singleton is built
        // once and shared, and that both back-references lead to this same ui.
        ui.BuildUp();

        var purchases = Assert.IsType<InAppPurchases>(ui.InAppPurchases);
        Assert.Same(purchases, builder.Resolve<IInAppPurchases>());
        Assert.Same(ui, purchases.UiController);
        Assert.Same(builder.Resolve<AlbumState>(), purchases.AlbumState);
        Assert.Same(ui, purchases.AlbumState.UiController);
        Assert.Same(builder.Resolve<PurchaseProcessor>(), purchases.AlbumState.PurchaseProcessor);
        Assert.NotNull(purchases.AlbumState.Data);
        // A name that was never registered throws ContainerException rather than returning null.
        Assert.Throws<UnityDI.ContainerException>(() => builder.Resolve<StickersPack>("RandomStickerPack"));
    }

    [Fact]
    public void EffectEndsWhenAnimatorLeavesActionState()
    {
        Engine.Start();
        new SceneObjectBuilder();
        var go = new GameObject("Effect");
        var animator = go.AddComponent<Animator>();
        go.AddComponent<SingleActionAnimationController>();
        var effect = go.AddComponent<SingleAnimationEffect>();
        EngineHost.RunFrames(1);

        var ended = false;
        // Play sets the Action bool at once, and the effect must not end while the Animator stays
        // in the Action state.
        effect.Play(() => ended = true);
        Assert.True(animator.GetBool("Action"));
        animator.Play("Action");
        EngineHost.RunFrames(2);
        Assert.False(ended);

        // Moving from Action to Idle ends the effect within one frame and clears the bool.
        animator.Play("Idle");
        EngineHost.RunFrames(1);
        Assert.True(ended);
        Assert.False(animator.GetBool("Action"));
    }

    [Fact]
    public void QuestTextComesFromDownloadedTableInDeviceLanguage()
    {
        Engine.Start();
        Localization.UpdateLocalizationFile(Encoding.UTF8.GetBytes(
            "{\"English\":{\"QUEST_BERRIES\":\"Find the berries\"},\"Russian\":{\"QUEST_BERRIES\":\"Найди ягоды\"}}"));
        var go = new GameObject("QuestContent");
        var text = go.AddComponent<Text>();
        var content = go.AddComponent<QuestWindowContent>();

        try
        {
            Application.systemLanguage = SystemLanguage.Russian;
            content.Init("QUEST_BERRIES");
            Assert.Equal("Найди ягоды", text.text);

            // German has no entry in the table, so the English text is shown.
            Application.systemLanguage = SystemLanguage.German;
            content.Init("QUEST_BERRIES");
            Assert.Equal("Find the berries", text.text);
        }
        finally
        {
            // The language is global engine state, so it is put back even when an assert fails.
            Application.systemLanguage = SystemLanguage.English;
        }

        // An unknown key is shown as the key itself.
        content.Init("QUEST_UNKNOWN");
        Assert.Equal("QUEST_UNKNOWN", text.text);
    }
}
