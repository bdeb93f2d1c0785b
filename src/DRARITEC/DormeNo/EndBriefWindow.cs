/*
 * Shows the end-of-minigame result, awards the chests the score has reached, and plays the chest
 * and score animations. Init must run first: it stores the score, computes the progress toward the
 * current chest, adds a sticker pack to the album for each chest reached, and advances the chest
 * step in the model. After that, events from the animation proxy drive the window. FillProgress
 * freezes game time and chooses the fail or success trigger, OnCheastEnd fires that trigger, and
 * the other handlers tween the score and bar and count down the chest flights. Once the replay
 * button shows, an unscaled timer closes the window through Cancel after CloseTime seconds. Replay
 * and Cancel both restore the time scale before raising their events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Controllers.GameResources;
using DG.Tweening;
using DRARITEC.Album;
using DRARITEC.Extensions.Animator;
using DRARITEC.GameLogic.Controllers;
using DRARITEC.Generic.Monads;
using DRARITEC.LogToFile.Controllers;
using DRARITEC.Statistics;
using DRARITEC.UI;
using DRARITEC.UI.Extensions;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using DRARITEC.Audio;
using DRARITEC.DormeNo.Minigames;
using DRARITEC.DormeNo.Model;

namespace DRARITEC.DormeNo
{
    public class EndBriefWindow : Window
    {
        public event Action OnReplay;
        public event Action OnCancel;

        [SerializeField] private Text _scoreLabel;
        [SerializeField] public Image _progressFill;
        [SerializeField] private Image _character;
        
        [SerializeField] private Animator _chestToAlbum;

        [Dependency] public BaseMinigameConfig BaseMinigameConfig { get; set; }
        [Dependency] public AlbumState Album { get; set; }
        [Dependency] public Container Container { get; set; }

        private int _currentScore;
        private float _progress;
        /// <summary>
        /// Set by CalculateScoreToChest to the number of chests awarded; OnChestFlyEnd counts it
        /// back down.
        /// </summary>
        int _chestsCount = 0;

        private string _trigger;
        ResultScreenAnimationProxy _animationProxy;

        BaseMinigameConfig.Minigame _minigame;
        List<BaseMinigameConfig.ScoreToChest> _chestList;

        MiniGameModel _minigameModel;

        Tweener _tweenerScore;
        Tweener _tweenerProgress;
        private float _percent;

        bool _alreadySkip = false;
        bool _fastEnd = false;

        float _lastCloseTime;
        bool _startCloseTimer;

        /// <summary>
        /// Seconds of unscaled time before the window closes itself.
        /// </summary>
        const float CloseTime = 3;

        public override void Awake()
        {
            base.Awake();

            var allAnimators = GetComponentsInChildren<Animator>();
            // FillProgress sets Time.timeScale to 0, so without unscaled time every animator in
            // the window would freeze.
            allAnimators.ForEach((anim) => anim.updateMode = AnimatorUpdateMode.UnscaledTime);

            _animationProxy = GetComponentInChildren<ResultScreenAnimationProxy>();
            _animationProxy.OnCheastReady += FillProgress;
            _animationProxy.OnCheastEnd += OnCheastEnd;
            _animationProxy.OnReplayButtonShow += OnReplayButtonShow;
            _animationProxy.OnFailIdleStart += OnFailIdleStart;
            _animationProxy.OnOnceChestStart += OnOnceChestStart;
            _animationProxy.OnChestFlyEnd += OnChestFlyEnd;
        }

        // Очередной сундук пошел на альбом, 
        void OnChestFlyEnd()
        {
            // With 2 chests, the first flight end leaves 1 and keeps "One" on for another flight;
            // the second leaves 0, turns "One" off and fires "ChestEnd".
            _chestsCount--;
            if(_chestsCount > 0)
            {
                _chestToAlbum.SetBool("One", true);
            }
            else
            {
                _chestToAlbum.SetBool("One", false);
                _chestToAlbum.SetTrigger("ChestEnd");
            }
            

        }

        void OnOnceChestStart()
        {
            int tempScore = _currentScore;
            // Counts the label down from the score to 0 over 0.5 s; SetUpdate(true) lets the tween
            // run while the time scale is 0.
            _tweenerScore = DOTween.To(val => tempScore = (int)val, _currentScore, 0, 0.50f).OnUpdate(() => _scoreLabel.text = tempScore.ToString()).SetUpdate(true);
            // A chest was earned, so the bar fills completely.
            _tweenerProgress = _progressFill.DOFillAmount(1, 0.5f).SetUpdate(true);

        }

        void OnFailIdleStart()
        {
            int tempScore = _currentScore;
            _tweenerScore = DOTween.To(val => tempScore = (int)val, _currentScore, 0, 0.50f).OnUpdate(() => _scoreLabel.text = tempScore.ToString()).SetUpdate(true);
            // No chest was earned, so the bar stops at the partial progress from Init.
            _tweenerProgress = _progressFill.DOFillAmount(_progress, 0.5f).SetUpdate(true);
        }

        void OnReplayButtonShow()
        {
            // Snaps to the final values in case the tweens were cut short.
            _scoreLabel.text = "0";
            _progressFill.fillAmount = _progress;

            // Unsubscribing means the close timer can be armed only once.
            _animationProxy.OnReplayButtonShow -= OnReplayButtonShow;

            _lastCloseTime = Time.unscaledTime;
            _startCloseTimer = true;
        }

        private void Update()
        {
            if (!_startCloseTimer)
                return;

            // Uses unscaled time because the time scale may still be 0 here.
            if(Time.unscaledTime > _lastCloseTime + CloseTime)
            {
                _startCloseTimer = false;
                Cancel();
            }
        }

        IEnumerator CancelTimer()
        {
            yield return new WaitForSeconds(CloseTime);
            Cancel();
        }


        public void Skip()
        {
            // Repeated skips are ignored.
            if (_alreadySkip)
                return;

            // Kill(false) stops the tweens without jumping them to their end, so the values set
            // below are what stays on screen.
            _tweenerProgress.Kill(false);
            _tweenerScore.Kill(false);

            _scoreLabel.text = "0";
            _progressFill.fillAmount = _percent;

            _chestToAlbum.SetTrigger("Skip");

            _alreadySkip = true;

            Time.timeScale = 1;
            
        }

        void OnCheastEnd()
        {
            // Relies on FillProgress having run first to choose the trigger.
            _chestToAlbum.SetTrigger(_trigger);
        }

        public void Init(MiniGame minigameType, int currentScore)
        {
            // Ищем в конфиге нужный миниигру
            _minigame = BaseMinigameConfig.MinigameList.FirstOrDefault(x => x.MiniGameType == minigameType);
            // Запоминам сундуки (награда за очки)
            _chestList = _minigame.ScoreList;
            // Берем из модели текущую миниигру, текущий сундук и пр.
            _minigameModel = GameModel.GameState.Games.FirstOrDefault(x => x.MiniGameType == minigameType);

            // The model keeps the latest score.
            _minigameModel.Score = currentScore;
            _currentScore = currentScore;

            // A score of 30 against a chest score of 50 gives 0.6; a score of 80 would give 1.6,
            // which is clamped to 1.
            _progress = (float)_currentScore / _chestList[_minigameModel.ChestStep].Score;

            if (_progress > 1)
            {
                _progress = 1;
            }

            _scoreLabel.text = _currentScore.ToString();
            // The bar starts empty so the proxy's animations can fill it.
            _progressFill.fillAmount = 0;

            CalculateScoreToChest();
        }

        private void CalculateScoreToChest()
        {
            // Example with chest scores 10, 20, 40, step 1 and score 25: only index 1 qualifies,
            // so lastStep becomes 2 and one chest, entry 1, is added. With score 50, lastStep
            // would be 3, which is clamped to the last index, 2. The clamp keeps the step on the
            // last entry, so a later game that reaches it awards that chest again.
            var step = _minigameModel.ChestStep;
            var lastStep = step;

            // Начисляем сундуки
            for (int i = step; i < _chestList.Count; i++)
            {
                if (_currentScore >= _chestList[i].Score)
                {
                    lastStep++;
                    _chestsCount++;
                }
                    
            }

            // Awards the first _chestsCount entries starting from the step; these match the
            // counted entries when the scores rise along the list.
            for (int i = 0, finishScore = _chestsCount; i < finishScore; i++)
            {
                AddChest(_chestList[step + i]);
            }

            var newStep = lastStep < _minigame.ScoreList.Count - 1 ? lastStep : _minigame.ScoreList.Count - 1;
            _minigameModel.ChestStep = newStep;

            IAPLoggingHelper.LogIAPEvent(IAPGroups.Minigame, _minigameModel.MiniGameType.ToString(), _minigameModel.ChestStep.ToString());
        }

        private void FillProgress()
        {
            // Game time is frozen; this window keeps animating on unscaled time.
            Time.timeScale = 0;

            // With no chest earned, the fail sound, the sad sprite and the "FailReplay" trigger
            // are used; otherwise the success set is used.
            if (_chestsCount < 1)
            {
                SoundExtensions.Play(DRARITEC.Audio.Sound.MiniGameEnd);
                _trigger = "FailReplay";
                _character.sprite = _minigame.StartBriefSadCharacterImg;
            }
            else
            {
                SoundExtensions.Play(DRARITEC.Audio.Sound.MiniGameEndHighScore);
                _fastEnd = true;
                _character.sprite = _minigame.StartBriefCharacterImg;
                _trigger = "GetOne";
            }
           
        }

        void AddChest(BaseMinigameConfig.ScoreToChest scoreToChest)
        {
            StickersPack pack;
            switch (scoreToChest.Chest)
            {
                // Simple and any unlisted chest type both get a random pack.
                case StickerPackTypes.Simple:
                default:
                    pack = Container.Resolve<StickersPack>("RandomStickerPack");
                    break;
                case StickerPackTypes.Premium:
                    pack = Container.Resolve<StickersPack>("PremiumStickerPack");
                    pack.SetPremium();
                    break;
                case StickerPackTypes.Perdefined:
                    // A predefined chest loads the stickers listed in the config into a static
                    // pack.
                    var staticStickerPack = Container.Resolve<StickersPack>("StaticStickerPack") as StaticStickerPack;
                    staticStickerPack.Init(scoreToChest.PredefinedStickers);
                    pack = staticStickerPack;
                    break;
            }
            // Every awarded chest is recorded in the statistics before its pack goes to the album.
            StatsCollector.SaveChestGained();
            StatsCollector.LogEvent("Album_chest_gained");
            Album.CustomAddStickerPack(pack);
        }

        public void Replay()
        {
            // Undoes the freeze from FillProgress before listeners react.
            Time.timeScale = 1f;
            if (OnReplay != null)
                OnReplay();

            Close();
        }

        public void Cancel()
        {
            // Closes the timed minigame event, reporting the new chest step and the score.
            StatsCollector.EndTimedEvent($"Minigame_{_minigame.MiniGameType}", new Dictionary<string, string>() { {"reached_goal",  _minigameModel.ChestStep.ToString()}, { "level_reached", _currentScore.ToString()} });

            // Stops Update from firing Cancel a second time.
            _startCloseTimer = false;

            Debug.Log("End Timer");
            Time.timeScale = 1f;
            if (OnCancel != null)
                OnCancel();

            Close();
        }

        private void OnDestroy()
        {
            // Keeps the game from staying frozen if the window is destroyed while time is stopped.
            Time.timeScale = 1f;
        }
    }
}
