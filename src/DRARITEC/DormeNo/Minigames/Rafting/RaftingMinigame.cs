/*
 * Extends the falling-objects round with endlessly scrolling scenery on two river sides and with
 * fail handling. Awake hooks every ScrollDownObject under the two side parents, starts each one
 * scrolling, runs the base setup and subscribes PauseEnv to the player's PlayerFail. Each
 * destroyed scenery piece triggers CreateLandObject for its side until Done sets _isDone. On a
 * fail, PauseEnv freezes the scenery and falling objects, while Pause and DestoryPause only switch
 * the falling objects' delayed destruction off and on.
 */
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DRARITEC.DormeNo.Minigames.FallingObjects;
using DRARITEC.UI;
using UnityEngine;
using UnityEngine.Serialization;

namespace DRARITEC.DormeNo.Minigames.Rafting
{
    public class RaftingMinigame : BaseFallingObjectMinigame
    {
        [SerializeField]
        [Header("Родительский объект левой стороны")]
        private GameObject _leftSideParent;
        [SerializeField]
        [Header("Родительский объект правой стороны")]
        private GameObject _rightSideParent;
        [SerializeField]
        [Header("Объекты левой стороны")]
        private GameObject[] _leftSideObjects;
        [SerializeField]
        [Header("Объекты правой стороны")]
        private GameObject[] _rightSideObjects;
        
        private List<ScrollDownObject> _spawnedLeftSideObjects;
        private List<ScrollDownObject> _spawnedRightSideObjects;
        
        private RaftingPlayerObject _raftingPlayer;
        
        private bool _isDone;
        
        public void Awake()
        {
            _spawnedLeftSideObjects = new List<ScrollDownObject>();
            _spawnedRightSideObjects = new List<ScrollDownObject>();

            // Hooks each scenery piece already placed under the side parents, so its destruction
            // spawns a replacement on the same side.
            _spawnedLeftSideObjects = _leftSideParent.GetComponentsInChildren<ScrollDownObject>().ToList();
            _spawnedRightSideObjects = _rightSideParent.GetComponentsInChildren<ScrollDownObject>().ToList();

            foreach (var spawnedObj in _spawnedLeftSideObjects)
            {
                spawnedObj.ScrollDownObjectDestroy += OnLeftSideObjectDestroy;
                spawnedObj.StartScroll(100);
            }

            foreach (var spawnedObj in _spawnedRightSideObjects)
            {
                spawnedObj.ScrollDownObjectDestroy += OnRightSideObjectDestroy;
                spawnedObj.StartScroll(100);
            }

            base.Awake();
            // Base Awake must run first, because it assigns BaselPlayerObject.
            _raftingPlayer = this.BaselPlayerObject as RaftingPlayerObject;
            
            if (_raftingPlayer != null)
                _raftingPlayer.PlayerFail += PauseEnv;
            
            _isDone = false;
            // Disallows automatic rotation into either portrait orientation.
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
        }

        private void OnRightSideObjectDestroy()
        {
            CreateLandObject(false);
        }

        private void OnLeftSideObjectDestroy()
        {
            CreateLandObject(true);
        }

        public override void Pause()
        {
            // Beyond the base pause, blocks pending destruction of falling objects; DestoryPause
            // lifts the block.
            base.Pause();
            PauseObjectDestroy(true);
        }

        public override void DestoryPause(Window w)
        {
            base.DestoryPause(w);
            PauseObjectDestroy(false);
        }

        public override void Done()
        {
            // After this, a PlayerFail no longer runs PauseEnv.
            if (_raftingPlayer != null)
                _raftingPlayer.PlayerFail -= PauseEnv;
            
            base.Done();
            // Stops CreateLandObject, so scenery pieces destroyed afterwards are not replaced.
            _isDone = true;
        }

        /// <summary>
        /// Runs on PlayerFail: freezes both sides' scenery and every active falling object's
        /// animator, then blocks their delayed destruction so they stay on screen.
        /// </summary>
        private void PauseEnv()
        {
            foreach (var spawnedObj in _spawnedLeftSideObjects)
            {
                spawnedObj.PauseScroll(true);
            }

            foreach (var spawnedObj in _spawnedRightSideObjects)
            {
                spawnedObj.PauseScroll(true);
            }

            RaftingFallingObject[] fallingObjects = FindObjectsOfType<RaftingFallingObject>();

            foreach (RaftingFallingObject fallingObj in fallingObjects)
            {
                fallingObj.FallPause();
            }
            PauseObjectDestroy(true);
        }

        private void PauseObjectDestroy(bool isPaused)
        {
            // A scene-wide search on each call; objects spawned later start unpaused.
            RaftingFallingObject[] fallingObjects = FindObjectsOfType<RaftingFallingObject>();

            foreach (RaftingFallingObject fallingObj in fallingObjects)
            {
                fallingObj.SetObjectPause(isPaused);
            }
        }

        private void CreateLandObject(bool isLeftObject)
        {
            if (_isDone)
            {
                return;
            }
            // Picks a random prefab for the side and places it under that side's parent at unit
            // scale.
            GameObject[] landObjects = isLeftObject ? _leftSideObjects : _rightSideObjects;
            Transform gameObjectParent = isLeftObject ? _leftSideParent.transform : _rightSideParent.transform;

            GameObject randomLandObject = landObjects[UnityEngine.Random.Range(0, landObjects.Length)];
            GameObject gameObject = GameObject.Instantiate(randomLandObject);
            gameObject.transform.parent = gameObjectParent;
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = new Vector3(0, 0, 0);
            
            ScrollDownObject scrollDownObject = gameObject.GetComponent<ScrollDownObject>();
            // The lambda captures isLeftObject, so each replacement, when destroyed, spawns
            // another on the same side, and the chain continues until _isDone.
            scrollDownObject.ScrollDownObjectDestroy += () =>
            {
                if (isLeftObject)
                {
                    OnLeftSideObjectDestroy();
                }
                else
                {
                    OnRightSideObjectDestroy();
                }
            };
            
            // The final start position, a fixed local offset, replaces the zero position set above
            // before scrolling begins.
            gameObject.transform.localPosition = new Vector3(0, 9.774f, 0);
            scrollDownObject.StartScroll(100);
            
            // Tracked so that PauseEnv reaches pieces spawned after Awake.
            if (isLeftObject)
            {
                _spawnedLeftSideObjects.Add(scrollDownObject);
            }
            else
            {
                _spawnedRightSideObjects.Add(scrollDownObject);
            }
        }
    }
}
