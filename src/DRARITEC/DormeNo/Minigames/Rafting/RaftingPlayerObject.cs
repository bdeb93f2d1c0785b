/*
 * Rafting player whose Hp runs from 0 to 1 and starts at 1. Colliding with a good falling object
 * scores it and destroys it at once; a bad one takes 0.5 Hp, stuns the player and schedules its
 * own delayed destruction. Each hit starts a restore that refills Hp after TimeToRestoreHp if it
 * is still above zero, so only two hits inside that window reach 0, which calls GameOver and
 * raises PlayerFail. Move tweens the x position at constant speed and ignores new targets while a
 * tween runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DRARITEC.Audio;
using DRARITEC.DormeNo.Minigames.FallingObjects;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace DRARITEC.DormeNo.Minigames.Rafting
{
    public class RaftingPlayerObject: BasePlayerObject
    {
        private DG.Tweening.Tweener _playerObjecTweener;
        private bool _isMoving;
        private Image _image;
        [SerializeField] private Animator _animator;
        [SerializeField] protected Sound Fail = Sound.RaftingFail;
        [SerializeField] protected Sound Stars = Sound.RaftingStars;
        public event Action PlayerFail;

        private float PlayerObjectSpeed
        {
            // Hp is only ever 1, 0.5 or 0 in this code, so one unrestored hit switches to the
            // half-speed setting.
            get { return Hp < 1 ? Minigame.Config.CharacterHalfSpeed : Minigame.Config.CharacterNormalSpeed; }
        }

        public override void ChangeHp(float delatHp)
        {
            Hp = Mathf.Clamp01(Hp + delatHp);
            if (Hp == 0)
            {
                // GameOver stops this object's coroutines, cancelling pending restores, before the
                // restore below is started; that new restore only clears IsStuned because Hp stays
                // 0.
                GameOver();
            }
            
            // 0.5 Hp gives the midpoint between red and green.
            if (_image != null)
                _image.color = Color.Lerp(Color.red, Color.green, Hp);
            
            if (delatHp < 0)
            {
                StartCoroutine(RestoreHpCoroutine());
            }
        }

        public override void Stop()
        {
            base.Stop();
            _isMoving = false;
            // Kill without completing skips OnComplete, so _isMoving is reset here instead.
            _playerObjecTweener.Kill(false);
        }

        public override DG.Tweening.Tweener Move(float x)
        {
            if (Hp <= 0)
            {
                Stop();
                return null;
            }

            if (_isMoving)
            {
                // A move already running keeps its target; the new x is dropped and null is
                // returned.
                return null;
            }
            
            WalkSound.Play();

            _isMoving = true;
            
            float distance = Math.Abs(x - transform.position.x);

            // Duration is distance over speed times screen width: 300 units at speed 0.5 on a
            // 1200-pixel-wide screen takes 0.5 s.
            _playerObjecTweener = transform.DOMoveX(x, distance / (PlayerObjectSpeed * Screen.width))
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    _isMoving = false;
                });
            
            return _playerObjecTweener;
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            print("Trigger enter " + collider.transform.parent.name);
            RaftingFallingObject fallingObject = collider.GetComponentInParent<RaftingFallingObject>();

            if (fallingObject != null)
            {
                if (fallingObject.IsGood)
                {
                    Minigame.Score++;
                    GetGoodflake.Play();
                    _animator.SetTrigger("Happy");
                    Destroy(fallingObject.gameObject);
                }
                else
                {
                    ChangeHp(-0.5f);
                    // Hp of 0 here means this was the second hit within the restore window.
                    if (Hp == 0)
                    {
                        _animator.SetBool("GameOver", true);
                        _animator.SetTrigger("Hit");
                        PlaySoundResult ps = MasterAudio.PlaySound(GetHit2.ToString());
                        if (ps != null)
                        {
                            ps.ActingVariation.SoundFinished += () =>
                            {
                                Fail.Play();
                            };
                        }

                        if (PlayerFail != null)
                        {
                            // RaftingMinigame answers with PauseEnv, freezing the scene.
                            PlayerFail.Invoke();
                        }
                    }
                    else
                    {
                        _animator.SetTrigger("Hit");
                        _animator.SetBool("IsStuned", true);
                        _animator.SetBool("GameOver", false);
                        PlaySoundResult ps = MasterAudio.PlaySound(GetHit1.ToString());
                        if (ps != null)
                        {
                            ps.ActingVariation.SoundFinished += () =>
                            {
                                Stars.Play();
                            };
                        }
                    }
                    // Bad objects are removed only after the three-second real-time delay, and not
                    // at all if they are paused then.
                    fallingObject.StartDestroyCorotine();
                    
                }
            }
        }
        
        private IEnumerator RestoreHpCoroutine()
        {
            yield return new WaitForSeconds(Minigame.Config.TimeToRestoreHp);
               // Cleared even when Hp is 0.
               _animator.SetBool("IsStuned", false);
            if (Hp > 0)
            {
                // ChangeHp(1) clamps back to full and, being positive, starts no further restore.
                ChangeHp(1);
            }
        }

        public override void Awake()
        {
            base.Awake();
            _image = GetComponentInChildren<Image>();
            if (_image != null)
                _image.color = Color.green;
            RectTransform = GetComponent<RectTransform>();
            // Starts at full health, so the tint and speed begin at their normal values.
            Hp = 1;
        }
    }
}
