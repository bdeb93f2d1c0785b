/*
 * Dig raises the assigned graphics transform by 0.1 local units over half a second, using a
 * DOTween tween.
 */
using DG.Tweening;
using DRARITEC.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.View
{
    public class PlantGround : MonoBehaviour
    {
        [SerializeField]
        private Transform _graphics;

        public void Dig()
        {
            _graphics.DOLocalMoveY(_graphics.localPosition.y + 0.1f, 0.5f);
        }
    }
}
