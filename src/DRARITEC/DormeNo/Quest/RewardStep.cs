/*
 * Defines a quest step that grants a sticker-pack reward only when the screen is free of open
 * windows and banners. If the step is already completed, it finishes at once. If nothing is
 * blocking, it grants the reward immediately. Otherwise it subscribes to the window-closed and
 * banner-closed events and grants the reward from those handlers. The observer is kept in a field
 * so a handler can complete it after RunStep has returned. The reward pack is resolved from the
 * album's container by pack type, and then the gain is recorded in statistics.
 */
using System;
using DRARITEC.Album;
using DRARITEC.Banner;
using DRARITEC.Statistics;
using DRARITEC.UI;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.DormeNo.Quest
{
  public class RewardStep : QuestStepData
  {
    public StickerPackTypes PackType { get; set; }
    public string[] PredefinedStickers { get; set; }
    public string RewardWindowContent { get; set; }
  }
  public class RewardStepLogic : IQuestStep, IDependent
  {
    /// <summary>
    /// Completion can happen in event handlers after RunStep returns; while this is null,
    /// CompleteGetReward only logs an error.
    /// </summary>
    private IObserver<Unit> _observer;
      [Dependency]
    public AlbumState AlbumState { get; set; }
      [Dependency]
    public BaseUiController UiController { get; set; }
    [Dependency]
    public QuestSystem QuestSystem { get; set; }

    [Dependency]
    public BannerManager BannerManager { get; set; }
    RewardStep _data;
    public QuestStepData Data { get { return _data; } }
    public void Init(QuestStepData data)
    {
      // The `as` cast gives null when data is a different step type.
      _data = data as RewardStep;
    }
    public void OnInjected()
    {
    }

    public IObservable<Unit> RunStep()
    {
      return Observable.Create<Unit>(obs =>
      {
        _observer = obs;
        if (_data.IsCompleted)
        {
          obs.OnCompleted();
        }
        else if(UiController.OpenedWindowsCnt == 0 && !BannerManager.BannerVisible)
        {
          CompleteGetReward();
        }
        else
        {
          // Each event is subscribed only if it is currently blocking; if both are, whichever
          // handler reaches CompleteGetReward first grants the reward.
          if(UiController.OpenedWindowsCnt > 0)
          {
            UiController.WindowClosed += UiControllerOnWindowClosed;
          }
          if(BannerManager.BannerVisible)
          {
            BannerManager.Closed += GvBannerSystemOnClosed;
          }
        }
        return Disposable.Empty;
      });
    }

    private void GvBannerSystemOnClosed()
    {
      CompleteGetReward();
    }

    private void UiControllerOnWindowClosed(Window window)
    {
      // Runs on every window close but acts only at zero, e.g. with two windows open the first
      // close leaves one and is ignored.
      if(UiController.OpenedWindowsCnt == 0)
      {
        CompleteGetReward();
      }
    }
    
    private void CompleteGetReward()
    {
      if(_observer == null)
      {
        Debug.LogError("Missed _observer in RewardStep");
        return;
      }
      GiveReward();
      // Both handlers are removed even if only one was added (removing an absent handler does
      // nothing), so later closes cannot grant a second reward.
      BannerManager.Closed -= GvBannerSystemOnClosed;
      UiController.WindowClosed -= UiControllerOnWindowClosed;
      // Marked completed so a later run of this step finishes at once without another reward.
      _data.IsCompleted = true;
      _observer.OnCompleted();
    }

    private void GiveReward()
    {
      // Pack types without a case add no pack, but the statistics below are still recorded.
      switch (_data.PackType)
      {
        case StickerPackTypes.Simple:
          AlbumState.AddStickerPack( AlbumState.Container.Resolve<StickersPack>("RandomStickerPack"), _data.RewardWindowContent);
          break;
        case StickerPackTypes.Premium:
          AlbumState.AddStickerPack(AlbumState.Container.Resolve<StickersPack>("PremiumStickerPack"), _data.RewardWindowContent);
          break;
        case StickerPackTypes.Perdefined:
          // The predefined pack must be filled with the step's sticker list before it is added to
          // the album.
          var pack = AlbumState.Container.Resolve<StickersPack>("StaticStickerPack") as StaticStickerPack;
          pack.Init(_data.PredefinedStickers);
          AlbumState.AddStickerPack(pack, _data.RewardWindowContent);
          break;
      }

      StatsCollector.SaveChestGained();
      StatsCollector.LogEvent("Album_chest_gained");
    }
  }
}
