/*
 * Controls the snowfall minigame's player character: horizontal moves and reactions to falling
 * flakes. Good flakes add score; bad ones remove half the health, play hit animations and start a
 * timer that later restores full health if the player is still alive. Hp is kept in 0..1; any
 * value below 1 slows the character, and reaching 0 ends the game. Move tweens the x position at a
 * speed scaled by screen width and ignores new targets while a move runs.
 */
namespace DRARITEC.DormeNo.Minigames.Snowfall
{
    using UnityEngine.Assertions;
    using System;
    using System.Collections;
    using DG.Tweening;
    using DRARITEC.Audio;
    using DRARITEC.DormeNo.Minigames.FallingObjects;
    using Spine.Unity;
    using UnityEngine;
    using UnityEngine.UI;

    public class SnowfallPlayerObject : BasePlayerObject
    {
        private Tweener _playerObjecTweener;
        private bool _isMoving;
        private Image _image;

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private Animator _headAnimator;

        /// <summary>
        /// Any damage (Hp below 1) switches to the half-speed setting until Hp is restored to 1.
        /// </summary>
        private float PlayerObjectSpeed
        {
            get
            {
                return Hp < 1f ? this.Minigame.Config.CharacterHalfSpeed : this.Minigame.Config.CharacterNormalSpeed;
            }
        }

        /// <summary>
        /// Clamps into 0..1, so two hits of −0.5 take Hp from 1 to 0, and a +1 restore from 0.5
        /// returns it to 1. Zero calls GameOver; the optional Image is tinted from red at 0 to
        /// green at 1; each loss starts its own restore coroutine.
        /// </summary>
        public override void ChangeHp(float delatHp)
        {
            Hp = Mathf.Clamp01(Hp + delatHp);
            if (Hp == 0)
            {
                GameOver();
            }
            if (_image != null)
            {
                _image.color = Color.Lerp(Color.red, Color.green, Hp);
            }
            if (delatHp < 0)
            {
                StartCoroutine(RestoreHpCoroutine());
            }
        }

        public override void Stop()
        {
            base.Stop();
            _animator
                .SetBool("IsRun", false);
            _isMoving = false;
            _playerObjecTweener.Kill();
        }

        /// <summary>
        /// Returns null when Hp is zero (after stopping) or while a move is already running, so
        /// callers get a tweener only for a newly started move.
        /// </summary>
        public override Tweener Move(float x)
        {
            if (Hp <= 0f)
            {
                Stop();
                return null;
            }
            if (_isMoving)
            {
                return null;
            }
            _animator
                .SetBool("IsRun", true);
            WalkSound.Play();
            _isMoving = true;
            var distance = Math.Abs(x - transform.position.x);
            // Duration is distance over speed times Screen.width, e.g. 540 units at speed 0.5 on a
            // 1080-pixel screen gives 1 second.
            _playerObjecTweener = transform
                .DOMoveX(x, distance/(PlayerObjectSpeed* Screen.width)).SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    _isMoving = false;
                });
            return _playerObjecTweener;
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            print("Trigger enter " + collider.transform.parent.name);

            var fallingObject = collider.GetComponentInParent<BaseFallingObject>();
            if (fallingObject != null)
            {
                if (fallingObject.IsGood)
                {
                    Minigame.Score++;
                    GetGoodflake.Play();
                    _animator.SetTrigger("HitGood");
                }
                else
                {
                    // Hp is read right after the change to choose between the final-hit and
                    // ordinary-hit animations.
                    ChangeHp(-0.5f);

                    if (Hp == 0)
                    {
                        _animator.SetBool("IsGameOver", true);
                        _headAnimator.SetBool("IsGameOver", true);
                        GetHit2.Play();
                    }
                    else
                    {
                        _animator.SetBool("IsSnowed", true);
                        _headAnimator.SetTrigger("Hit");
                        GetHit1.Play();
                    }
                }
                // Every falling object that touches the player is destroyed, good or bad.
                Destroy(fallingObject.gameObject);
            }
        }

        /// <summary>
        /// Waits TimeToRestoreHp − 5 seconds, starts the melting head animation, then waits 5 more,
        /// so the whole restore takes TimeToRestoreHp (e.g. 8 gives 3 + 5). Hp is refilled only if
        /// the player is still alive.
        /// </summary>
        private IEnumerator RestoreHpCoroutine()
        {
            yield return new WaitForSeconds(Minigame.Config.TimeToRestoreHp - 5);
            _headAnimator.SetBool("StartMelting", true);
            yield return new WaitForSeconds(5);
            _animator.SetBool("IsSnowed", false);
            if (Hp > 0)
            {
                ChangeHp(1f);
            }
        }

        public override void Awake()
        {
            base.Awake();
            _image = GetComponentInChildren<Image>();
            if (_image != null)
            {
                _image.color = Color.green;
            }
            this.RectTransform = this.GetComponent<RectTransform>();
            // Starts at full health with the green tint.
            Hp = 1f;
        }
    }
}
