/*
 * Walks the player through two guided presses while the falling-objects round is frozen.
 * Initialize, called by the minigame after WaitToTutorial, hides UserInput, plays the first clip,
 * marks the first spawned object and sets Time.timeScale to 0. When the clip ends,
 * ContinueTutorial1 lights the button toward that object, and a press moves the player there and
 * restores time. The first LevelUpped starts WaitAndPlayNextStep, which waits for a bad object and
 * repeats the freeze, this time lighting the button away from it; that press completes the
 * tutorial. MinigameDone restores the time scale and halts the steps that check for it.
 */
using System.Collections;
using System.Linq;
using DarkTonic.MasterAudio;
using DRARITEC.Audio;
using DRARITEC.DormeNo.Minigames.FallingObjects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityUi.Localization;

namespace DRARITEC.DormeNo.Minigames.FallingObjects
{
    public class FallingObjectsTutorial : Tutorial
    {
        private bool _isPlayingSound = false;
        private BasePlayerObject _playerObject;
        private BaseFallingObjectMinigame _minigame;
        private UserInput _userInput;
        [SerializeField] private TutorialObject _tutorialButtonLeft;
        [SerializeField] private TutorialObject _tutorialButtonRight;
        /// <summary>
        /// Time scale captured at Awake, restored after each button press and when the minigame
        /// finishes.
        /// </summary>
        private float _defaultTimeScale;
        private bool _isMinigameDone;
        private bool _repeatTutorial;
        private MiniGame _minigameType;
        
        private void Awake()
        {
            _playerObject = FindObjectOfType<BasePlayerObject>();
            _defaultTimeScale = Time.timeScale;
            _userInput = FindObjectOfType<UserInput>();
            _minigame = GetComponent<BaseFallingObjectMinigame>();
            // Subscribed in Awake, so the time scale is restored on finish whether or not the
            // tutorial ran.
            _minigame.MinigameDone += MinigameOnMinigameDone;
        }

        public override void Initialize(MinigameControllerBase controller)
        {
            if (_isMinigameDone)
            {
                return;
            }
            
            BaseFallingObjectMinigame minigame = (BaseFallingObjectMinigame)controller;
            _repeatTutorial = minigame.CurrentMinigameSettings.RepeatTutorial;
            _minigameType = minigame.CurrentMinigameSettings.MiniGameType;

            base.Initialize(controller);
            _userInput.gameObject.SetActive(false);

            // Plays the first localized clip; SoundFinished1 continues once it ends.
            MasterAudio.PlaySound(Localization.Get(_tutorialSounds[0])).ActingVariation.SoundFinished += SoundFinished1;
            // Needs at least one spawned object; the minigame calls this only after WaitToTutorial
            // has passed.
            BaseFallingObject fallingObjects = _minigame.SpawnedFallingObjects[0];
            _tutorialTarget.SetActive(true);
            _tutorialTarget.transform.position = fallingObjects.MovingPart.transform.position;
            _minigame.LevelUpped += MinigameOnLevelUpped;
            // A zero time scale freezes GameCoroutine's scaled spawn wait until a button is
            // pressed.
            Time.timeScale = 0;
        }

        private void MinigameOnMinigameDone(MinigameBase minigameBase)
        {
            _isMinigameDone = true;
            minigameBase.MinigameDone -= MinigameOnMinigameDone;
            Time.timeScale = _defaultTimeScale;
        }

        private void SoundFinished1()
        {
            if (_isMinigameDone)
            {
                return;
            }

            // Paused fires for both pause and resume, and MinigameOnPaused ignores the flag, so
            // the step continues on the next change either way and freezes time again.
            if (_minigame.IsPaused)
            {
                _minigame.Paused += MinigameOnPaused;
            }
            else
            {
                ContinueTutorial1();
            }
        }

        private void ContinueTutorial1()
        {
            // A target right of the player lights the right button, so the first step steers
            // toward the marked object.
            bool rightside = _tutorialTarget.transform.position.x > _playerObject.transform.position.x;
            _tutorialButtonLeft.Enable();
            _tutorialButtonRight.Enable();
            _tutorialButtonLeft.Interacted += TutorialObjectOnInteracted;
            _tutorialButtonRight.Interacted += TutorialObjectOnInteracted;

            if (rightside)
            {
                _tutorialButtonRight.IsActive = true;
                _tutorialButtonLeft.IsActive = false;
                _tutorialButtonRight.Highlight(); 
            }
            else
            {
                _tutorialButtonRight.IsActive = false;
                _tutorialButtonLeft.IsActive = true;
                _tutorialButtonLeft.Highlight();
            }
        }

        private void MinigameOnPaused(bool b)
        {
            _minigame.Paused -= MinigameOnPaused;
            Time.timeScale = 0;
            ContinueTutorial1();
        }
        
        public override bool CanDo()
        {
            // The key joins the minigame type's string form with "TutorialCompleted"; it depends
            // on InitFallingObjectTutorData having set the type.
            return !PlayerPrefs.HasKey(_minigameType + "TutorialCompleted");
        }
        public void InitFallingObjectTutorData(MinigameControllerBase controller)
        {
            BaseFallingObjectMinigame minigame = (BaseFallingObjectMinigame)controller;
            _repeatTutorial = minigame.CurrentMinigameSettings.RepeatTutorial;
            _minigameType = minigame.CurrentMinigameSettings.MiniGameType;
        }

        public override void CompleteTutorial()
        {
            base.CompleteTutorial();

            if (!_repeatTutorial)
            {
                // With RepeatTutorial set, no flag is stored, so CanDo keeps returning true and
                // the tutorial runs every round.
                PlayerPrefs.SetInt(_minigameType + "TutorialCompleted", 1);
            }
        }

        private void MinigameOnLevelUpped()
        {
            // Unsubscribed at once, so only the first level-up schedules the second step.
            _minigame.LevelUpped -= MinigameOnLevelUpped;

            // Waits the same delay as the first step, then for a bad object, before showing the
            // second; a round that ends meanwhile shows nothing.
            StartCoroutine(WaitAndPlayNextStep());
        }

        /// <summary>
        /// Moves toward the target's x whichever button was pressed, and unhooks both buttons so it
        /// runs once per step.
        /// </summary>
        private void TutorialObjectOnInteracted(TutorialObject tutorialObject, PointerEventData eventData)
        {
            _userInput.gameObject.SetActive(true);
            _userInput.Move(_tutorialTarget.transform.position.x);
            _tutorialTarget.SetActive(false);
            _tutorialButtonLeft.Interacted -= TutorialObjectOnInteracted;
            _tutorialButtonLeft.Disable();
            _tutorialButtonRight.Interacted -= TutorialObjectOnInteracted;
            _tutorialButtonRight.Disable();
            Time.timeScale = _defaultTimeScale;
        }
        
        private void TutorialObjectOnInteracted2(TutorialObject tutorialObject, PointerEventData eventData)
        {
            _userInput.gameObject.SetActive(true);

            // Unlike the first step, moves to the pressed button's own x.
            _userInput.Move(tutorialObject.transform.position.x);

            _tutorialTarget.SetActive(false);
            _tutorialButtonLeft.Interacted -= TutorialObjectOnInteracted2;
            _tutorialButtonLeft.Disable();
            _tutorialButtonRight.Interacted -= TutorialObjectOnInteracted2;
            _tutorialButtonRight.Disable();

            Time.timeScale = _defaultTimeScale;
            // The second press finishes the tutorial and stores the completion flag through
            // CompleteTutorial.
            CompleteTutorial();
        }

        private IEnumerator WaitAndPlayNextStep()
        {
            yield return new WaitForSeconds(_minigame.WaitToTutorial);
            // Checked each frame; ends on finish or as soon as any bad object is in the list,
            // which PlayNextStep then looks up.
            yield return new WaitUntil(() => _isMinigameDone || _minigame.SpawnedFallingObjects.Any((o) => !o.IsGood));
            if (_isMinigameDone)
            {
                yield break;
            }
            PlayNextStep(); 
        }

        public override void PlayNextStep()
        {
            base.PlayNextStep();
            _userInput.gameObject.SetActive(false);
            // Stops the walk sound through the Sound value directly, not through the player
            // object.
            Sound.SnowfallWalk.Stop();
            MasterAudio.PlaySound(Localization.Get(_tutorialSounds[1])).ActingVariation.SoundFinished += SoundFinished2;
            // First throws when no bad object is listed; WaitAndPlayNextStep calls this only after
            // one has appeared.
            BaseFallingObject fallingObjects = _minigame.SpawnedFallingObjects.First((o) => !o.IsGood);
            _tutorialTarget.transform.position = fallingObjects.MovingPart.transform.position;
            Time.timeScale = 0;
        }

        private void SoundFinished2()
        {
            // Same pause deferral as SoundFinished1.
            if (_minigame.IsPaused)
            {
                _minigame.Paused += MinigameOnPaused2;
            }
            else
            {
                ContinueTutorial2();
            }
        }

        private void MinigameOnPaused2(bool b)
        {
            _minigame.Paused -= MinigameOnPaused2;
            Time.timeScale = 0;
            ContinueTutorial2();
        }

        private void ContinueTutorial2()
        {
            _tutorialButtonLeft.Interacted += TutorialObjectOnInteracted2;
            _tutorialButtonLeft.Enable();
            _tutorialButtonRight.Interacted += TutorialObjectOnInteracted2;
            _tutorialButtonRight.Enable();
            
            bool rightside = _tutorialTarget.transform.position.x > _playerObject.transform.position.x;

            // Reversed from step one: a target right of the player lights the left button,
            // steering away from the bad object.
            if (rightside)
            {
                _tutorialButtonRight.IsActive = false;
                _tutorialButtonLeft.IsActive = true; 
                _tutorialButtonLeft.Highlight(); 
            }
            else
            {
                _tutorialButtonRight.IsActive = true;
                _tutorialButtonLeft.IsActive = false; 
                _tutorialButtonRight.Highlight(); 
            }
        }
    }
}
