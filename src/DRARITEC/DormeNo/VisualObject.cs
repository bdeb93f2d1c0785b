/*
 * Gives a scene object a saved transform, on and off switching for its graphics, and outline
 * highlighting. Start reads the position and Euler angles from PlayerPrefs under keys built from
 * the location and the object id. SaveState writes them under the same keys. Enable and Disable
 * turn the Graphics child on or off. SetHighlightedMaterial swaps in the outline material and
 * keeps the current one, so SetNormalMaterial can restore it. Going to a minigame restores the
 * normal material once.
 */
using System.Globalization;
using DRARITEC.Model;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;


namespace DRARITEC.DormeNo
{
    public class VisualObject : SceneObject
    {
        public SceneInteractiveObjects InteractiveObjectId;

        [SerializeField]
        protected bool _isInteractionsEnabledOnStart;

        [SerializeField] 
        private Material _outlineMaterial;

        [Dependency]
        public RelocationController RelocationController { get; set; }

        [Dependency]
        public Container Container { get; set; }
        
        /// <summary>
        /// Direct child named Graphics, found in Awake. It may be null, and every use checks for
        /// that.
        /// </summary>
        private Transform _graphics;
        private Renderer _renderer;
        private Material _normalMaterial;
        private Object _highlightedMaterialResource;

        /// <summary>
        /// Keys have the form location + object id + "Position" or "Rotation". Objects with the
        /// same id in different locations therefore do not overwrite each other.
        /// </summary>
        private string _positionKey;
        private string _rotationKey;

        public virtual void SaveState()
        {
            // The keys are built here when Start has not built them, for example when the id is
            // None.
            if (string.IsNullOrEmpty(_positionKey) || string.IsNullOrEmpty(_rotationKey))
            {
                var _gameModel = Container.Resolve<GameModel>();

                _positionKey = _gameModel.CurrentLocation + InteractiveObjectId.ToString() + "Position";
                _rotationKey = _gameModel.CurrentLocation + InteractiveObjectId.ToString() + "Rotation";
            }

            // Values are stored as Vector3.ToString text, such as "(1.0, 2.5, -3.0)", which Start
            // parses back.
            PlayerPrefs.SetString(_positionKey, transform.position.ToString());
            PlayerPrefs.SetString(_rotationKey, transform.eulerAngles.ToString());
        }

        public override void Awake()
        {
            base.Awake();

            _graphics = transform.Find("Graphics");
            _renderer = GetComponentInChildren<Renderer>();
        }

        public virtual void Start()
        {
            if (InteractiveObjectId != SceneInteractiveObjects.None)
            {
                var _gameModel = Container.Resolve<GameModel>();

                _positionKey = _gameModel.CurrentLocation + InteractiveObjectId.ToString() + "Position";
                _rotationKey = _gameModel.CurrentLocation + InteractiveObjectId.ToString() + "Rotation";

                if (PlayerPrefs.HasKey(_positionKey))
                {
                    var stored = PlayerPrefs.GetString(_positionKey);
                    // Splitting "(1.0, 2.5, -3.0)" on commas and parentheses gives "", "1.0", "
                    // 2.5", " -3.0", "", so the components are at indexes 1 to 3.
                    // NumberStyles.Float accepts the leading spaces.
                    var values = stored.Split(new[] { ',', '(', ')' });
                    // A malformed entry returns from Start, which also skips Enable and the
                    // minigame subscription below.
                    if (values.Length < 4)
                        return;
                    
                    var position = new Vector3(float.Parse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture), float.Parse(values[2], NumberStyles.Float, CultureInfo.InvariantCulture), float.Parse(values[3], NumberStyles.Float, CultureInfo.InvariantCulture));
                    
                    transform.position = position;
                }

                if (PlayerPrefs.HasKey(_rotationKey))
                {
                    var stored = PlayerPrefs.GetString(_rotationKey);
                    var values = stored.Split(new[] { ',', '(', ')' });
                    if (values.Length < 4)
                        return;

                    var eulerAngles = new Vector3(float.Parse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture), float.Parse(values[2], NumberStyles.Float, CultureInfo.InvariantCulture), float.Parse(values[3], NumberStyles.Float, CultureInfo.InvariantCulture));

                    transform.eulerAngles = eulerAngles;
                }
            }

            if (_isInteractionsEnabledOnStart)
            {
                Enable();
            }
            RelocationController.GoingToMinigame += RelocationControllerGoingToMinigame;
        }

        private void RelocationControllerGoingToMinigame()
        {
            // The handler removes itself, so the material is restored only for the first minigame
            // transition after Start.
            RelocationController.GoingToMinigame -= RelocationControllerGoingToMinigame;
            SetNormalMaterial();
        }

        public virtual void Enable()
        {
            if (_graphics != null)
            {
                _graphics.gameObject.SetActive(true);
            }

            // The renderer is looked up again because the Graphics child may have been inactive
            // when Awake searched, and an inactive child is skipped by that search.
            _renderer = GetComponentInChildren<Renderer>();
        }

        public void SetHighlightedMaterial()
        {
            if (_renderer == null)
                return;
            
            // The current material is kept so that SetNormalMaterial can put it back.
            _normalMaterial = _renderer.material;

            _renderer.material = _outlineMaterial;
        }

        public void SetNormalMaterial()
        {
            if (_highlightedMaterialResource != null)
            {
                Resources.UnloadAsset(_highlightedMaterialResource);
            }

            if (_renderer != null && _normalMaterial!=null)
            {
                _renderer.material = _normalMaterial;
            }
        }

        public virtual void Disable()
        {
            if (_graphics != null)
            {
                _graphics.gameObject.SetActive(false);
            }
        }
    }
}
