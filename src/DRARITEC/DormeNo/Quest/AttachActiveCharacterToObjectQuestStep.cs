/*
 * Quest step that attaches the active character to a scene object or detaches it again. On attach,
 * the character is parented to the first VisualObject with the configured id. It is placed at that
 * object's pivot, and its NavMeshAgent and PlayerAgent are turned off. On detach, the character
 * returns to the scene root with PlayerAgent re-enabled and re-initialised. Both branches mark the
 * step completed and finish the observable synchronously.
 */
using System;
using System.Linq;
using DRARITEC.Interactivity.Character;
using DRARITEC.DormeNo.View;
using Newtonsoft.Json;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityEngine.AI;


namespace DRARITEC.DormeNo.Quest
{
    public class AttachActiveCharacterToObjectStep : QuestStepData
    {
        public SceneInteractiveObjects AttachToObjectId;
        /// <summary>
        /// Defaults to true, so a completed step is not replayed when the quest runs it again.
        /// </summary>
        public bool SkipIfCompleted = true;

        public bool AttachToObject { get; set; }
    }

    public class AttachActiveCharacterToObjectStepLogic : IQuestStep, IDependent
    {
        private AttachActiveCharacterToObjectStep _data;

        [Dependency]
        public LocationView LocationView { get; set; }

        public void Init(QuestStepData data)
        {
            // Init must receive an AttachActiveCharacterToObjectStep before RunStep; any other
            // type leaves _data null.
            _data = data as AttachActiveCharacterToObjectStep;
        }

        public QuestStepData Data => _data;

        public IObservable<Unit> RunStep()
        {
            return Observable.Create<Unit>(obs =>
            {
                // A completed step with SkipIfCompleted false falls through and performs the
                // attach or detach again.
                if (_data.IsCompleted)
                    if (_data.SkipIfCompleted)
                    {
                        obs.OnCompleted();
                        return Disposable.Empty;
                    }

                var activeCharacter = LocationView.ActiveCharacterView;

                // Searches every loaded VisualObject on each run; the first id match wins.
                var interactiveObjects = GameObject.FindObjectsOfType<VisualObject>();
                var attachToObject = interactiveObjects.FirstOrDefault(io => io.InteractiveObjectId == _data.AttachToObjectId);
                if (_data.AttachToObject)
                {
                    // With no matching object nothing moves, yet the step is still marked
                    // completed below.
                    if (attachToObject != null)
                    {
                        activeCharacter.transform.SetParent(attachToObject.transform);
                        // Zero local position and angles put the character on the object's pivot,
                        // facing the same way as the object.
                        activeCharacter.transform.localPosition = new Vector3(0, 0, 0);
                        activeCharacter.transform.localEulerAngles = new Vector3(0,0,0);
                        // Both agents are turned off so neither drives the transform while it
                        // follows the parent.
                        var agent = activeCharacter.gameObject.GetComponent<NavMeshAgent>();
                        if(agent != null)
                            agent.enabled = false;
                        
                        var playerAgent = activeCharacter.gameObject.GetComponent<PlayerAgent>();
                        if(playerAgent != null)
                            playerAgent.enabled = false;
                    }
                }
                else
                {
                    activeCharacter.transform.SetParent(null);
                    activeCharacter.transform.parent = null;
                    // The NavMeshAgent stays off after detaching as well; only PlayerAgent is
                    // brought back.
                    var agent = activeCharacter.gameObject.GetComponent<NavMeshAgent>();
                    if(agent != null)
                        agent.enabled = false;
                    
                    var playerAgent = activeCharacter.gameObject.GetComponent<PlayerAgent>();
                    if (playerAgent != null)
                    {
                        playerAgent.enabled = true;
                        activeCharacter.ReinitAgent();
                    }
                    
                    // Moves the now-root character to the end of the scene hierarchy's root list.
                    activeCharacter.gameObject.transform.SetAsLastSibling();
                }


                _data.IsCompleted = true;
                obs.OnCompleted();
                return Disposable.Empty;
            });
        }

        public void OnInjected()
        {
        }
    }
}
