/*
 * Sets a boolean animator parameter while a chosen NPC's briefing is shown and clears it when the
 * briefing is hidden. Awake listens for opened interfaces. The first GameplayInterface ends that
 * listening and, if it has an NpcWindow, hooks its briefing shown and hidden events. Each event
 * for the matching NPC starts a coroutine that waits for the end of the frame before writing the
 * parameter. OnDestroy removes the briefing hooks.
 */
using System.Collections;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.UI;
using DRARITEC.UI;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.UI
{
    public class SetAnimatorByBriefing : SceneObject
    {
        [Header("NPC для которого должен сработать аниматор")]
        [SerializeField] private Npcs _npc;
        [Header("Аниматор")]
        [SerializeField] private Animator _animator;
        [Header("Триггер аниматора")]
        [SerializeField] private string _trigger;
        private GameplayInterface _gameplayInterface;

        [Dependency]
        public BaseUiController UiController { get; set; }

        public override void Awake()
        {
            base.Awake();
            UiController.InterfaceOpened += UiControllerOnInterfaceLoadingStarted;
            // Missing settings are only logged here; the handlers check them again and do nothing
            // while either one is absent.
            if (_trigger.IsNullOrEmpty())
            {
                Debug.LogError("Trigger string is empty");
            }
            if (_animator == null)
            {
                Debug.LogError("Animator is empty");
            }
        }

        private void UiControllerOnInterfaceLoadingStarted(Interface interFace)
        {
            _gameplayInterface = interFace as GameplayInterface;
            if (_gameplayInterface != null)
            {
                // Unsubscribing as soon as a gameplay interface appears stops later interface
                // openings from attaching the briefing handlers a second time.
                UiController.InterfaceOpened -= UiControllerOnInterfaceLoadingStarted;
                if (_gameplayInterface.NpcWindow != null)
                {
                    _gameplayInterface.NpcWindow.BriefingShowed += NpcWindowOnBriefingShowed;
                    _gameplayInterface.NpcWindow.BriefingHided += NpcWindowOnBriefingHided;
                }
            }
        }

        private void NpcWindowOnBriefingShowed(NpcWindow npcWindow)
        {
            if (_animator != null && !_trigger.IsNullOrEmpty() && npcWindow.SelectedNpc == _npc)
            {
                StartCoroutine(WaitAndSetBool(true));
            }
        }

        private void NpcWindowOnBriefingHided(NpcWindow npcWindow)
        {
            if (_animator != null && !_trigger.IsNullOrEmpty() && npcWindow.SelectedNpc == _npc)
            {
                StartCoroutine(WaitAndSetBool(false));
            }
        }

        /// <summary>
        /// The value is written with SetBool, so the parameter named by _trigger must be a bool in
        /// the animator. It is applied only after the event's frame has ended.
        /// </summary>
        IEnumerator WaitAndSetBool(bool value)
        {
            yield return new WaitForEndOfFrame();
            if (_animator != null && !_trigger.IsNullOrEmpty())
            {
                _animator.SetBool(_trigger, value);
            }
        }

        /// <summary>
        /// Briefing handlers are detached only if a gameplay interface with an NpcWindow was found.
        /// </summary>
        private void OnDestroy()
        {
            if (_gameplayInterface != null)
            {
                if (_gameplayInterface.NpcWindow != null)
                {
                    _gameplayInterface.NpcWindow.BriefingShowed -= NpcWindowOnBriefingShowed;
                    _gameplayInterface.NpcWindow.BriefingHided -= NpcWindowOnBriefingHided;
                }
            }
        }
    }
}
