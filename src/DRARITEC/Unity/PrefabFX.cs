/*
 * Plays every ParticleSystem, legacy Animation, Animator and IControlableFX under this GameObject
 * as one effect and detects when all of them have finished. Components are found lazily and cached
 * per type on Play. While playing, Update polls them each frame; once all are idle it clears the
 * playing flag, returns the object to the IPoolManager given to Play if that manager has it
 * registered, and raises FinishedPlaying. Stop halts everything and runs the same check at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Generic.Extensions;
using DRARITEC.Unity.ObjectPool;
using UnityEngine;

namespace DRARITEC.Unity
{
	using Animation = UnityEngine.Animation;
	public class PrefabFX : MonoBehaviour
	{
		[SerializeField] private string _animatorState;
		[SerializeField] private bool _autostart;
		protected bool _isPlaying;
		private int _animatorStateId;
		
		private readonly List<ParticleSystem> _cachedParticleSystems = new List<ParticleSystem>();
		private readonly List<Animation> _cachedAnimations = new List<Animation>();
		private readonly List<Animator> _cachedAnimators = new List<Animator>();
		private readonly List<IControlableFX> _cachedFXs = new List<IControlableFX>();

		private IPoolManager _poolManager;

		public virtual event Action<PrefabFX> FinishedPlaying;

		public bool IsPlaying
		{
			get
			{
				return _isPlaying;
			}
		}
		
		public void Play(IPoolManager poolManager = null)
		{
			Play(false, poolManager);
		}

		public void Play(bool rescan, IPoolManager poolManager = null)
		{
			gameObject.SetActive(true);
			if (rescan)
			{
				// Clearing forces FillLists to query children again, which is needed after
				// children are added or removed.
				ClearLists();
			}
			FillLists();
			// Zero means no state is configured, so each animator restarts its current state on
			// layer 0 from normalized time 0.
			_animatorStateId = _animatorState.IsNotEmpty()? Animator.StringToHash(_animatorState) : 0;
			foreach (var ps in _cachedParticleSystems)
			{
				ps.Play(true);
			}
			foreach (var anim in _cachedAnimations)
			{
				anim.Play();
			}
			foreach (var fx in _cachedFXs)
			{
				fx.Play();
			}
			foreach (var animator in _cachedAnimators)
			{
				animator.enabled = true;
				animator.Play(_animatorStateId != 0 ? _animatorStateId : animator.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0f);
			}
			_isPlaying = true;
			_poolManager = poolManager;
		}

		/// <summary>
		/// Unlike the other overload, this does not activate the GameObject or start particle
		/// systems and IControlableFX. Speeds are multiplied, so factor 2 applied twice gives four
		/// times the speed.
		/// </summary>
		public void Play(float speedFactor, IPoolManager poolManager = null)
		{
			FillLists();
			_animatorStateId = _animatorState.IsNotEmpty() ? Animator.StringToHash(_animatorState) : 0;
			foreach (var anim in _cachedAnimations)
			{
				foreach (AnimationState animationState in anim)
				{
					animationState.speed *= speedFactor;
				}
				anim.Play();
			}
			foreach (var animator in _cachedAnimators)
			{
				animator.enabled = true;
				animator.speed *= speedFactor;
				animator.Play(_animatorStateId != 0 ? _animatorStateId : animator.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0f);
			}
			_isPlaying = true;
			_poolManager = poolManager;
		}

		public void Stop(bool clear)
		{
			if (_isPlaying)
			{
				foreach (var ps in _cachedParticleSystems)
				{
					ps.Stop();
					if (clear)
					{
						ps.Clear();
					}
				}
				foreach (var animator in _cachedAnimators)
				{
					animator.enabled = false;
				}
				foreach (var anim in _cachedAnimations)
				{
					anim.Stop();
				}
				foreach (var fx in _cachedFXs)
				{
					fx.Stop(clear);
				}
				// Running the completion check now lets a stopped effect return to the pool and
				// raise its event in this call instead of next frame; disabled animators count as
				// finished.
				Update();
			}
		}
		
		private void ClearLists()
		{
			_cachedParticleSystems.Clear();
			_cachedAnimations.Clear();
			_cachedFXs.Clear();
			_cachedAnimators.Clear();
		}

		private void FillLists()
		{
			// Each list is filled only while empty, so a component type with no instances is
			// queried again on every Play.
			if (!_cachedParticleSystems.Any())
			{
				_cachedParticleSystems.AddRange(GetComponentsInChildren<ParticleSystem>(true));
			}
			if (!_cachedAnimations.Any())
			{
				_cachedAnimations.AddRange(GetComponentsInChildren<Animation>(true));
			}
			if (!_cachedFXs.Any())
			{
				_cachedFXs.AddRange(GetComponentsInChildren(typeof(IControlableFX), true).Select(o => (IControlableFX)o));
			}
			if (!_cachedAnimators.Any())
			{
				_cachedAnimators.AddRange(GetComponentsInChildren<Animator>(true));
			}
		}

		public System.Collections.Generic.IEnumerable<Component> PlayingObjects
		{
			get
			{
				// Animators count as playing while layer 0 has normalizedTime below 1, whether or
				// not they are enabled.
				return _cachedAnimations.Where(ca => ca != null && ca.isPlaying)
					.Concat<Component>(_cachedParticleSystems.Where(ca => ca != null && ca.isPlaying))
					.Concat(_cachedAnimators.Where(ca => ca != null && ca.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f));
			}
		}

		private void Update()
		{
			if (_isPlaying)
			{
				if (_cachedAnimations.All(ca => ca == null || !ca.isPlaying))
				{
					if (_cachedParticleSystems.All(ps => ps == null || !ps.isPlaying))
					{
						if (_cachedFXs.All(f => f == null || !f.IsPlaying))
						{
							// An animator is finished when disabled or when layer 0 has reached
							// normalizedTime 1.
							if (_cachedAnimators.All(a => !a.enabled || a.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f))
							{
								_isPlaying = false;
								// The manager is cleared after the push, so a later finish cannot
								// push the object a second time.
								if (_poolManager != null && _poolManager.IsObjectRegistered(gameObject))
								{
									_poolManager.Push(gameObject, true, false);
									_poolManager = null;
								}
								FinishedPlaying.Dispatch(this);
							}
						}
					}
				}
			}
		}

		private void Start()
		{
			if (_autostart)
			{
				// Autostart plays without a pool manager, so the object is not returned anywhere
				// on finish.
				Play();
			}
		}
	}
}
