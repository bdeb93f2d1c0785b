/*
 * Quest step that asks the player for a review through a two-stage dialog. RunStep first checks a
 * stored preference that can turn the prompt off, then a PlayerPrefs flag so the first dialog
 * appears at most once per device. OK on the first question leads to a rate prompt that opens the
 * store page. Cancel leads to a feedback prompt that opens a mail client. Cancel on either second
 * prompt just closes. Every stage reuses the same window by swapping its OK and Cancel handlers.
 * The stored observer is completed when that window finally closes.
 */
using System;
using DRARITEC.Generic.Dialogs;
using DRARITEC.Generic.Extensions;
using DRARITEC.DormeNo.UI;
using DRARITEC.UI;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using UnityUi.Localization;

namespace DRARITEC.DormeNo.Quest
{
  public class ShowRatingStep : QuestStepData
  {
  }
  public class ShowRatingLogic : IQuestStep, IDependent
  {
    /// <summary>
    /// Completion happens in button handlers long after RunStep returns, so the observer is kept
    /// here.
    /// </summary>
    private IObserver<Unit> _observer;
    private const string _appleId = "YOUR_APPLE_APP_ID";
    private const string _googleStoreId = "YOUR_GOOGLE_STORE_ID";

    [Dependency]
    public BaseUiController UiController { get; set; }

    private ShowRatingStep _data;
    public QuestStepData Data { get { return _data; } }
    public void Init(QuestStepData data)
    {
      _data = data as ShowRatingStep;
    }
    public void OnInjected()
    {

    }
    public IObservable<Unit> RunStep()
    {
      return Observable.Create<Unit>(obs =>
      {
        if (_data.IsCompleted)
        {
          obs.OnCompleted();
        }
        else
        {
          _observer = obs;
          // Only an existing value other than 1 turns the prompt off; a missing key falls through
          // to the dialog. In that case IsCompleted stays false, so a later run checks the
          // preference again.
          if (ZPlayerPrefs.HasKey("SnowRatingWindow"))
          {
            var showRatingWindow = ZPlayerPrefs.GetInt("SnowRatingWindow") == 1;
            if (!showRatingWindow)
            {
              _data.IsCompleted = false;
              _observer.OnCompleted();
              return Disposable.Empty;
            }
          }


          // The flag is read before it is written, so only the first run on a device finds it
          // missing and shows the dialog; later runs complete at once.
          var alreadyShownRattingDialog = PlayerPrefs.HasKey("RattingDialogShow");
          PlayerPrefs.SetInt("RattingDialogShow", 1);
          // Saving right away persists the flag before the dialog opens.
          PlayerPrefs.Save();

          if (!alreadyShownRattingDialog)
          {
            ShowFirstRattingDialog();
          }
          else
          {
            _data.IsCompleted = true;
            _observer.OnCompleted();
          }
        }

        return Disposable.Empty;
      });
    }

    private RattingWindow RattingWindow(string title)
    {
      var dialog = UiController.OpenWindow("RattingWindow") as RattingWindow;
      dialog.SetMesssageText(Localization.Get(title));
      return dialog;
    }

    [ContextMenu("ShowWindow")]
    private void ShowFirstRattingDialog()
    {
      var dialog = RattingWindow("REVIEW_QUESTION_TITLE");
      // These first-stage handlers are replaced by the second-stage ones on the next click.
      dialog.OnOkClick += ShowSecondRattingDialog;
      dialog.OnCancelClick += ShowSecondRattingDialogNegative;
    }

    private void ShowSecondRattingDialog(Window dialog)
    {
      var rattingWindow = dialog as RattingWindow;
      // A window of another type is closed and the step completed, so the quest does not wait
      // forever on this dialog.
      if (rattingWindow == null)
      {
        dialog.Close();
        Debug.LogError("Can't find RatingWindow");
        _data.IsCompleted = true;
        _observer.OnCompleted();
        return;
      }
      // Old handlers are removed before new ones are added, so the next click on the same window
      // reaches only the second-stage handler.
      rattingWindow.OnOkClick -= ShowSecondRattingDialog;
      rattingWindow.OnCancelClick -= ShowSecondRattingDialogNegative;
      rattingWindow.SetMesssageText(Localization.Get("REVIEW_RATE_TITLE"));
      rattingWindow.OnOkClick += OnClickUrlRatting;
      rattingWindow.OnCancelClick += CloseRattingWindow;
    }

    private void ShowSecondRattingDialogNegative(Window dialog)
    {
      var rattingWindow = dialog as RattingWindow;
      if (rattingWindow == null)
      {
        dialog.Close();
        Debug.LogError("Can't find RatingWindow");
        _data.IsCompleted = true;
        _observer.OnCompleted();
        return;
      }
      rattingWindow.OnOkClick -= ShowSecondRattingDialog;
      rattingWindow.OnCancelClick -= ShowSecondRattingDialogNegative;
      rattingWindow.SetMesssageText(Localization.Get("REVIEW_FEEDBACK_TITLE"));
      rattingWindow.OnOkClick += OpenFeedbackForm;
      rattingWindow.OnCancelClick += CloseRattingWindow;
    }

    private void OnClickUrlRatting(Window dialog)
    {
      var rattingWindow = dialog as RattingWindow;
      if (rattingWindow != null)
      {
        rattingWindow.OnOkClick -= OnClickUrlRatting;
        FinallyCloseWindow(rattingWindow);
      }
      var uri = string.Empty;

      // The store page address is built from the store id constant.
      uri = "market://details?id=" + _googleStoreId;

      Application.OpenURL(uri);
    }

    public void OpenFeedbackForm(Window dialog)
    {
      var rattingWindow = dialog as RattingWindow;
      if (rattingWindow != null)
      {
        rattingWindow.OnOkClick -= OpenFeedbackForm;
        FinallyCloseWindow(rattingWindow);
      }
      // Opens the default mail client for feedback after the window closes.
      Application.OpenURL("mailto:support@gamestudio.example");
    }

    private void CloseRattingWindow(Window dialog)
    {
      var rattingWindow = dialog as RattingWindow;
      if (rattingWindow != null)
      {
        rattingWindow.OnCancelClick -= CloseRattingWindow;
        FinallyCloseWindow(rattingWindow);
      }
    }

    /// <summary>
    /// The normal way the dialog flow ends, shared by all three final handlers: it closes the
    /// window, marks the step completed and completes the observer.
    /// </summary>
    private void FinallyCloseWindow(RattingWindow rattingWindow)
    {
      rattingWindow.Close();
      _data.IsCompleted = true;
      _observer.OnCompleted();
    }
  }

}
