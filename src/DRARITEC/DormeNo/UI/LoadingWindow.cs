/*
 * Window whose Start spins its loading circle with a DOTween local rotation toward -90 degrees on
 * Z over one second, looped int.MaxValue times.
 */
using DG.Tweening;
using DRARITEC.UI;
using UnityEngine;

namespace DRARITEC.DormeNo.UI
{
    public class LoadingWindow : Window
    {
        [SerializeField]
        private GameObject _loadCircle;

        public override void Start()
        {
            base.Start();
            _loadCircle.transform.DOLocalRotate(new Vector3(0, 0, -90), 1).SetLoops(int.MaxValue);
        }
    }
}
