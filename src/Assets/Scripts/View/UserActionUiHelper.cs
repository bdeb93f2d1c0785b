/*
 * Shows a child canvas one second after a request and hides it at once. The _isVisible flag is
 * shared between Hide, Show, HideAndShow and the delayed WaitAndShow coroutine. Calling Hide
 * before the second has passed clears the flag, so the pending coroutine leaves the canvas
 * disabled.
 */
using DG.Tweening;
using UnityEngine;
using DRARITEC.Language;
using UnityEngine.UI.Extensions;

namespace Assets.Scripts.View
{
    public class UserActionUiHelper : MonoBehaviour
    {
        private Canvas _canvas;
        private bool _isVisible;

        public void Awake()
        {
            _canvas = GetComponentInChildren<Canvas>(true);
        }

        public void Hide()
        {
            _isVisible = false;
            if(_canvas != null)
                _canvas.enabled = false;
        }

        /// <summary>
        /// Unlike Show, this ignores the current flag, so it always hides now and schedules a fresh
        /// reveal one second later.
        /// </summary>
        public void HideAndShow()
        {
            Hide();
            _isVisible = true;
            StartCoroutine(WaitAndShow());
        }

        private System.Collections.IEnumerator  WaitAndShow()
        {
            yield return new WaitForSeconds(1f);

            // The flag is checked again after the delay so that a Hide called during the wait
            // cancels this reveal.
            if (_isVisible)
            {
                if (_canvas == null)
                {
                    _canvas = GetComponentInChildren<Canvas>(true);
                }

                if (_canvas != null)
                    _canvas.enabled = true;
            }
        }

        public void Show()
        {
            // A repeated Show while a reveal is pending or already done does nothing, so it does
            // not start a second coroutine.
            if(_isVisible)
                return;

            Debug.Log("Show ui helper " + transform.parent);
            _isVisible = true;
            
            StartCoroutine(WaitAndShow());
        }
    }
}
