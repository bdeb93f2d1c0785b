/*
 * Animates a collected key. StartKeyEffect moves the gate and then the key to the end of their
 * sibling order and tweens the key onto the gate over one second, after which the teleport
 * animation is triggered. When that animation reaches its event frame, EndDestroy destroys the
 * gate and the key. The teleport animation is also triggered whenever Labyrinth raises
 * OnRespawnHero.
 */
using DRARITEC.Audio;
using DG.Tweening;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames
{
    public class Key : SceneObject
    {
        public Animator TeleportAnimator;
        public Animator KeyAnimator;

        [Dependency] public Labyrinth Labyrinth { get; set; }

        private GameObject _gateObj;

        private bool _destoryEffetc;

        public void Start()
        {
            Labyrinth.OnRespawnHero += RespawnEffest;
        }

        public void StartKeyEffect(GameObject gate)
        {
            _gateObj = gate;
            _gateObj.transform.SetAsLastSibling();
            gameObject.transform.SetAsLastSibling();
            _destoryEffetc = true;
            transform.DOMove(_gateObj.transform.position,1f).OnComplete(DestoryEffect);
            TeleportAnimator.GetBehaviour<MechanimAnimationEvent>().AnimationEventFrameReached += EndDestroy;

        }

        private void RespawnEffest()
        {
            TeleportAnimator.SetBool("activate", true);
        }

        private void DestoryEffect()
        {
            TeleportAnimator.SetBool("activate", true);
        }

        private void EndDestroy(Animator animator)
        {
            Destroy(_gateObj);
            Destroy(this.gameObject);
            _destoryEffetc = false;
        }

        public void OnDestroy()
        {
            // Unsubscribes so the destroyed key is not called on later respawns.
            Labyrinth.OnRespawnHero -= RespawnEffest;
        }
    }
}
