/*
 * Abstract player piece. Awake finds the minigame in the scene, and GameOver stops this object's
 * coroutines and calls the minigame's GameOver. The base ChangeHp does nothing and Move returns
 * null, so subclasses such as RaftingPlayerObject supply health and movement.
 */
using DRARITEC.Audio;
using DRARITEC.DormeNo.Minigames.FallingObjects;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.DormeNo.Minigames.FallingObjects
{
    public  abstract class BasePlayerObject : MonoBehaviour
    {
        protected BaseFallingObjectMinigame Minigame;
        public RectTransform RectTransform { get; protected set; }
        public float Hp { get; protected set; }
        
        [SerializeField] protected Sound WalkSound = Sound.SnowfallWalk;
        [SerializeField] protected Sound GetGoodflake = Sound.SnowfallGetSnowflake;
        [SerializeField] protected Sound GetHit1 = Sound.SnowfallHit_1;
        [SerializeField] protected Sound GetHit2 = Sound.SnowfallHit_2;

        public virtual void Awake()
        {
            Minigame = FindObjectOfType<BaseFallingObjectMinigame>();
        }

        public virtual void ChangeHp(float delatHp) { }
        public virtual void Stop()
        {
            WalkSound.Stop();
        }

        protected virtual void GameOver()
        {
            StopAllCoroutines();
            Minigame.GameOver();
        }

        public virtual void StopSounds()
        {
            WalkSound.Stop();
        }

        /// <summary>
        /// A null result means no move was started; BaseFallingObjectMinigame.MoveTo passes it
        /// straight back.
        /// </summary>
        public virtual DG.Tweening.Tweener Move(float x)
        {
            return null;
        }
    }
}
