using DRARITEC.Zalravio.Animation;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using System.Collections.Generic;
using DRARITEC.Unity.AnimationUtils;
using System.Linq;
using DRARITEC.Audio;

namespace DRARITEC.Animation
{
    /// <summary>
    /// Класс обрабатывающий запуск анимаций и событий анимации (напр. звука).
    /// </summary>
    public class BaseAnimationController : SceneObject
    {
        private int _animatorHashRandom = Animator.StringToHash("Random");
        private Animator _animator;
        private bool _inited = false;
        [SerializeField]
        private bool _randomize;
        [SerializeField]
        private List<IAnimationEvent> _animationEvents = new List<IAnimationEvent>();

        public List<IAnimationEvent> AnimationEvents
        {
            get { return _animationEvents; }
            set { _animationEvents = value; }
        }

        public AnimatorStateHandler Handler { get; set; }

        protected Animator Animator
        {
            get
            {
                if (_animator == null)
                {
                    _animator = GetComponentInChildren<Animator>();
                    if (_animator == null)
                    {
                        Debug.LogError("Component \"Animator\" not found on GameObject " + gameObject.name);
                    }
                }
                return _animator;
            }
        }

        public override void Awake()
        {
#if !UNITY_EDITOR
            base.Awake();
            TryInit();
#endif
        }

        public void Enable()
        {
            enabled = true;
        }

        public void Disable()
        {
            if (enabled)
            {
                enabled = false;
                foreach (var e in AnimationEvents)
                {
                    e.Leave();
                }
            }
        }

        public void Update()
        {
            TryInit();

            if (Handler == null)
                return;

            if (_randomize && Handler.Animator.isActiveAndEnabled)
            {
                Handler.Animator.SetFloat(_animatorHashRandom, Random.value);
            }
            Handler.Update();
        }

        private void TryInit()
        {
            if (!_inited)
            {
                Init();
                _inited = true;
            }
        }

        protected virtual void Init()
        {
            RestoreFromBackup();          
            Handler = new AnimatorStateHandler(Animator, null);
            foreach (var e in AnimationEvents)
            {
                Handler.AddEnterHandler(e.AnimationName, e.Enter);
                Handler.AddHandler(e.AnimationName, e.Play, e.TimeToPlay);
                if (e.TimeToStop >= 0)
                {
                    Handler.AddHandler(e.AnimationName, e.Stop, e.TimeToStop);
                }
                Handler.AddLeaveHandler(e.AnimationName, e.Leave);
            }
        }

        public void BackupSettings(List<AnimationStateInfo> animationStateInfos)
        {            
#if UNITY_EDITOR
            AnimationXMLSerializer.BackupSettings(this, animationStateInfos);
#endif
        }

        public void RestoreFromBackup()
        {
            AnimationXMLSerializer.RestoreSettings(this);
            foreach (var soundEvent in AnimationEvents.OfType<SoundAnimationEvent>().Where(ae => ae.TargetGameObject == null))
            {
                soundEvent.TargetGameObject = gameObject;
            }
        }
        public void Reinitialize()
        {
            _inited = false;
        }
        public void OnDestroy()
        {
            Disable();
        }
    }
}
