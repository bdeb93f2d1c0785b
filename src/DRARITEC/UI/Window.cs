/*
 * Base popup window: slides an optional appearing part in and out with DOTween, pauses the game
 * model while open and resumes it on close. Open records the part's current position, tweens its Y
 * to 0, raises Opening and pauses. Close runs the inspector action, tweens the part back to that
 * position, and then InstantClose removes the window from UIController, resumes play and raises
 * Closed. Show and Hide slide the part without closing the window, and Hide deactivates the part
 * and raises Hided when its tween ends.
 */
using System;
using DG.Tweening;
using DRARITEC.Audio;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.UI
{
    public class Window : SceneObject
    {
        public event Action Opening;
        public event Action Closing;
        public event Action<Window> Closed;
        public event Action Hided;

        [Dependency]
        public BaseUiController UIController { get; set; }
        [Dependency]
        public Model.GameModel GameModel { get; set; }
        [SerializeField]
        protected GameObject _appearingPart;
        /// <summary>
        /// Remembers which part was hidden, so OnHided deactivates that part even if
        /// SetAppearingPart replaced it during the tween.
        /// </summary>
        private GameObject _prevAppearingPart;
        [SerializeField]
        protected bool _move = true;
        [SerializeField]
        private UnityEngine.Events.UnityEvent _onClosingAction;
        private CanvasGroup _childFader;
        private Vector2 _initialAppearingPartPosition;

        public GameObject AppearingPart
        {
            get
            {
                return _appearingPart;
            }
        }

        /// <summary>
        /// Acts only when the opened interface is a GameplayInterface; otherwise it does nothing.
        /// </summary>
        public void BlockActiveCharacterMovements()
        {
            var gameplayInterface = UIController.OpenedInterface as DormeNo.UI.GameplayInterface;
            if (gameplayInterface != null)
                gameplayInterface.IsInputBlocked = true;
        }

        public void UnblockActiveCharacterMovements()
        {
            var gameplayInterface = UIController.OpenedInterface as DormeNo.UI.GameplayInterface;
            if (gameplayInterface != null)
                gameplayInterface.IsInputBlocked = false;
        }

        /// <summary>
        /// Does not refresh the recorded start position; that happens on the next Open.
        /// </summary>
        public void SetAppearingPart(GameObject newAppearingPart)
        {
            _appearingPart = newAppearingPart;
        }

        public override void Awake()
        {
            base.Awake();
            _childFader = GetComponentInChildren<CanvasGroup>();
            if (_appearingPart != null)
            {
                _initialAppearingPartPosition = _appearingPart.transform.localPosition;
            }
        }

        /// <summary>
        /// Resets the window's own local position to zero, only when it has an appearing part and
        /// _move is set.
        /// </summary>
        public virtual void Start()
        {
            if (_appearingPart != null && _move)
            {
                transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// The position recorded here is where Close, Hide and Show return the part. For example, a
        /// part at (0, 800) slides to Y 0 in 0.5 s and later back to (0, 800).
        /// </summary>
        public virtual void Open()
        {
            if (_appearingPart != null)
            {
                _initialAppearingPartPosition = _appearingPart.transform.localPosition;
                _appearingPart.transform.DOLocalMoveY(0, 0.5f);
            }

            if(Opening != null)
            {
                Opening();
            }

            GameModel.Pause();
            SoundExtensions.Play(Sound.PopupShow);
        }

        public void SetAppearingPartPosition(Vector3 position)
        {
            _appearingPart.transform.localPosition = position;
        }

        public virtual void Show(bool isInvercedDirection = false)
        {
            if (_appearingPart != null)
            {
                _appearingPart.gameObject.SetActive(true);
                // Inverted direction enters from the mirrored side: a recorded (0, 800) starts at
                // (0, -800).
                _appearingPart.transform.localPosition = isInvercedDirection ? - _initialAppearingPartPosition : _initialAppearingPartPosition;
                _appearingPart.transform.DOLocalMove(Vector3.zero, 0.5f);
                GetComponent<RectTransform>().SetAsLastSibling();
            }
        }
        
        /// <summary>
        /// With false this behaves like Hide(); with true the part leaves toward the mirrored
        /// point.
        /// </summary>
        public void Hide(bool isHideOppositeDirection = false)
        {
            if (_appearingPart != null)
            {
                _prevAppearingPart = _appearingPart;
                if (isHideOppositeDirection)
                    _appearingPart.transform.DOLocalMove(-_initialAppearingPartPosition, 0.5f).OnComplete(OnHided);
                else
                    _appearingPart.transform.DOLocalMove(_initialAppearingPartPosition, 0.5f).OnComplete(OnHided);
            }
           
        }
        
        public virtual void Hide()
        {
            if (_appearingPart != null)
            {
                _prevAppearingPart = _appearingPart;
                _appearingPart.transform.DOLocalMove(_initialAppearingPartPosition, 0.5f).OnComplete(OnHided);
            }
        }

        /// <summary>
        /// Closing fires immediately, while Closed fires only when the 0.5 s tween ends, or at once
        /// when there is no appearing part.
        /// </summary>
        public virtual void Close()
        {
            _onClosingAction.Invoke();
            if (_appearingPart != null)
            {
                _appearingPart.transform.DOLocalMove(_initialAppearingPartPosition, 0.5f).OnComplete(InstantClose);
            }
            else
            {
                InstantClose();
            }

            if(Closing != null)
            {
                Closing();
            }

            SoundExtensions.Play(Sound.PopupHide);
        }

        /// <summary>
        /// Can be called directly to skip the slide-out. The Play call here pairs with the Pause in
        /// Open.
        /// </summary>
        public void InstantClose()
        {
            UIController.CloseWindow(this);
            GameModel.Play();
            if(Closed != null)
            {
                Closed(this);
            }
        }

        /// <summary>
        /// Runs as the Hide tween's completion callback.
        /// </summary>
        private void OnHided()
        {
            _prevAppearingPart.gameObject.SetActive(false);
            if (Hided != null)
            {
                Hided();
            }
        }
    }
}
