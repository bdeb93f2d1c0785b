/*
 * Full-screen fade overlay. Show resets an optional slider to 0 and fills it over 5 seconds while
 * the CanvasGroup fades in over 1 second. Hide stops the slider, sets it full and fades out over 1
 * second. Both return the fade tween for chaining.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.UI
{
    public class Fader : MonoBehaviour
    {
        private CanvasGroup _canvasGroup;
        private Slider _slider;

        public void Awake()
        {
            _canvasGroup = GetComponentInChildren<CanvasGroup>();
            _slider = GetComponentInChildren<Slider>();
        }
        
        public Tweener Show()
        {
            if (_slider != null)
            {
                _slider.value = 0;
                _slider.DOValue(1, 5);
            }
            return _canvasGroup.DOFade(1, 1);
        }
        
        public Tweener Hide()
        {
            if (_slider != null)
            {
                _slider.DOKill();
                _slider.value = 1;
            }
            return _canvasGroup.DOFade(0, 1);
        }
    }
}
