/*
 * Represents one character's slot in a HUD character panel. It exposes state sprites, has an
 * energy setter that drives a slider and a sleep fill, and raises OnSelectCharacter with itself
 * when its child button is clicked. Awake wires the button and caches the CharacterModel whose
 * type matches CharacterType. IsActiveCharacter is a plain flag that CharacterPanelHelper moves
 * between slots.
 */
using System;
using System.Linq;
using DRARITEC.DormeNo.InAppPurchase;
using DRARITEC.DormeNo.Model;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace DRARITEC.DormeNo.UI.HUD
{
    public class CharacterHUDInfo : SceneObject
    {
        public event Action<CharacterHUDInfo> OnSelectCharacter;

        [Dependency]
        public IInAppPurchases InAppPurchases { get; set; }

        [Dependency]
        public DRARITEC.Model.GameModel GameModel { get; set; }

        [SerializeField]
        private bool _isActive = false;

        public bool IsActiveCharacter
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
            }
        }

        [SerializeField]
        private Sprite buddySprite;
        public Sprite BuddySprite
        {
            get
            {
                return buddySprite;
            }
        }

        [SerializeField]
        private Sprite choosenSprite;
        public Sprite ChoosenSprite
        { 
            get
            {
                return choosenSprite;
            }
        }

        [SerializeField]
        private Sprite troubledSprite;
        public Sprite TroubledSprite
        { 
            get
            {
                return troubledSprite;
            }
        }
        
        private Button _button;
        private ButtonListener _buttonListener;
        private CharacterModel _characterModel;

        /// <summary>
        /// Pulses the "Get" bool: it is set true and reset to false by a timer of 2 ticks, 200
        /// nanoseconds later. AddTo disposes the timer with this gameObject.
        /// </summary>
        public void SetAnimationTrigger(string trigger)
        {
            _animator.SetBool("Get", true);
            Observable.Timer(TimeSpan.FromTicks(2))
                .Subscribe(_ =>
                {
                    _animator.SetBool("Get", false);
                })
                .AddTo(gameObject);
        }

        /// <summary>
        /// Looks the model up lazily if Awake has not cached it. First throws
        /// InvalidOperationException when no character has this CharacterType.
        /// </summary>
        public CharacterModel CharacterModel
        {
            get
            {
                if(_characterModel == null)
                    _characterModel = GameModel.GameState.Characters
                                .Where(_char => _char.CharacterType == CharacterType)
                                .First();

                return _characterModel;
            }
        }

        /// <summary>
        /// Must be set before Awake, because Awake uses it to find the model.
        /// </summary>
        public CharacterType CharacterType;
        private Animator _animator;
        
        public GameObject LockIcon;
        public GameObject SleepIcon;
        public Image SleepCharacterFill;
        private Slider _energySlider;

        /// <summary>
        /// Expects a 0 to 1 value; the sleep fill shows the complement. For example, energy 0.25
        /// sets the slider to 0.25 and the fill to 0.75.
        /// </summary>
        public float Energy
        {
            set
            {
                if(_energySlider != null)
                {
                    _energySlider.value = value;
                }

                SleepCharacterFill.fillAmount = 1 - value;
            }
        }

        /// <summary>
        /// GetComponentInChildren also searches this object itself, and a Button must be found or
        /// the AddListener call throws.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            _button = GetComponentInChildren<Button>();
            _button.onClick.AddListener(SelectCharacterClick);
            _energySlider = GetComponentInChildren<Slider>();
            _buttonListener = GetComponentInChildren<ButtonListener>();
            _animator = GetComponent<Animator>();
            _characterModel = GameModel.GameState.Characters
                                .Where(_char => _char.CharacterType == CharacterType)
                                .First();

        }

        private void SelectCharacterClick()
        {
            if (OnSelectCharacter != null)
            {
                OnSelectCharacter(this);
            }
        }
    }
}
