/*
 * Closes itself once five seconds have passed and OnLoadComplete has been called, whichever comes
 * later. Until then Update keeps it the last sibling so it draws above other UI. _isComplete makes
 * Close run once.
 */
using DRARITEC.UI;
using UniRx;
using UnityEngine;

namespace DRARITEC.DormeNo.UI
{
    public class HeadphonesAdviseInterface : Interface
    {
        private bool _timer, _loadComplete, _isComplete;

        public void OnLoadComplete()
        {
            _loadComplete = true;
        }
        
        public override void Awake()
        {
            base.Awake();
            Observable.Timer(System.TimeSpan.FromSeconds(5)).Subscribe(_ => _timer = true);
        }

        public void Update()
        {
            if(_isComplete)
                return;
            
            transform.SetAsLastSibling();
            if (_timer && _loadComplete)
            {
                _isComplete = true;
                Close();
            }
        }
    }
}
