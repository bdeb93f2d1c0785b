using UnityEngine;

namespace DRARITEC.DormeNo.Minigames
{
    /// <summary>
    /// Base of a step-by-step minigame tutorial: a pointer (_tutorialTarget) shown on each step and
    /// the voice lines of the steps (_tutorialSounds, localization keys).
    /// </summary>
    public class Tutorial : MonoBehaviour, IMinigameTutorialController
    {
        [SerializeField]
        protected string[] _tutorialSounds;
        [SerializeField]
        protected GameObject _tutorialTarget;

        protected MinigameControllerBase _controller;
        private bool _complete;

        public virtual bool Active()
        {
            return _controller != null && !_complete;
        }

        public virtual bool CanDo()
        {
            return !_complete;
        }

        public virtual void Initialize(MinigameControllerBase controller)
        {
            _controller = controller;
        }

        public virtual void PlayNextStep()
        {
            _tutorialTarget.SetActive(true);
        }

        public virtual void CompleteTutorial()
        {
            _complete = true;
            _tutorialTarget.SetActive(false);
        }
    }
}
