/*
 * Shows one character's energy on a child slider each frame and colours two indicators green or
 * grey by the model's flags.
 */
using UnityDI.SceneObjectBinding;

using DRARITEC.DormeNo;
using DRARITEC.Model;
using UnityDI;

using DRARITEC.Interactivity;
using DRARITEC.Animation;
using UnityEngine;
using UnityEngine.UI;
using DRARITEC.DormeNo.Model;

public class EnergyDebugView : SceneObject
{
    [SerializeField]
    private CharacterType _characterType;

    [SerializeField]
    private Image _activeIndicator;

    [SerializeField]
    private Image _enabledIndicator;
    
    private CharacterModel _characterModel;
    
    private Slider _slider;
    
    [Dependency]
    public GameModel GameModel { get; set; }

    public override void Awake() {
        base.Awake();
        
        // The model is looked up once here by the serialized character type and reused every
        // frame.
        _characterModel = GameModel.GetCharacterModelByType(_characterType);

        _slider = GetComponentInChildren<Slider>();
        
    }

    void Update() {
        _slider.value = _characterModel.Energy.Amount;

        // _activeIndicator turns green while the model is paused, grey otherwise.
        _activeIndicator.color = _characterModel.IsPaused ? Color.green : Color.gray;
        _enabledIndicator.color = _characterModel.IsEnabled ? Color.green : Color.gray;
    }
}
