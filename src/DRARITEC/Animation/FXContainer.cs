/*
 * Holds named effect entries and plays at most one pooled instance per entry name. Play finds and
 * validates the entry and stops any instance already running under that name. It then pops a
 * pooled object at the first mount point, passes the mount points to its IMountableFX component if
 * one exists, and records the started PlayingFX. Stop and OnDestroy stop those records and remove
 * them. GetMountPointsCount reads the count from the entry's prefab, not from a running instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Unity.ObjectPool;
using UnityEngine;

namespace DRARITEC.Animation
{
    public class FXContainer : MonoBehaviour
    {
        #region data
        [SerializeField]
        List<FXContainerEntry> _containerEntries = new List<FXContainerEntry>()
        {
            new FXContainerEntry()
            {
                EntryName = "New Entry"
            },
        };

        /// <summary>
        /// Keyed by entry name; holds effects started by Play and not yet stopped.
        /// </summary>
        IDictionary<string, PlayingFX> _playingFxs = new Dictionary<string, PlayingFX>();
        #endregion

        public IEnumerable<FXContainerEntry> ContainerEntries
        {
            get
            {
                return _containerEntries;
            }
        }

        public void OnDestroy()
        {
            foreach (var pair in _playingFxs)
            {
                pair.Value.Stop();
            }
            _playingFxs.Clear();
        }

        public void AddNewEntry()
        {
            _containerEntries.Add(new FXContainerEntry());
        }

        public void RemoveEntry(FXContainerEntry entry)
        {
            if(_containerEntries.Contains(entry))
            {
                _containerEntries.Remove(entry);
            }
        }

        public void Play(string entryName, IEnumerable<GameObject> mountPoints)
        {
            Debug.LogWarning("Play " + entryName);

            // find entry
            FXContainerEntry entry = _containerEntries.FirstOrDefault(ci => ci.EntryName == entryName);

            // check for errors
            if (entry == null)
            {
                Debug.LogError(string.Format("Either couldn't find FXEntry for \"{0}\" or something is missing inside it.", entryName));
                return;
            }

            if(entry.PrefabFX == null)
            {
                Debug.LogError("Missing prefab on " + entry.EntryName);
                return;
            }

            // Count() enumerates the sequence; an empty one aborts before any pooled object is
            // taken.
            if (mountPoints.Count() == 0)
            {
                Debug.LogError("Missing mount point on " + entry.EntryName);
                return;
            }

            // stop if was
            PlayingFX pfx;
            // Removing the old record first keeps the Add at the end from throwing on a duplicate
            // key.
            if (_playingFxs.TryGetValue(entryName, out pfx))
            {
                pfx.Stop();
                _playingFxs.Remove(entryName);
            }

            // create new and add
            var poolObject = PoolManagerSingleton.Pop(entry.PrefabFX.gameObject, Vector3.zero, mountPoints.First().transform, true);
            // check mountable: the popped instance, which may be a pooled one mounted elsewhere before
            IMountableFX fx = poolObject.Instance.GetComponent(typeof(IMountableFX)) as IMountableFX;
            if (fx != null)
            {
                // i counts only non-null points, so a null shifts later points down a slot; e.g.
                // [a, null, b] sets slots 0 and 1.
                int i = 0;
                foreach (GameObject mp in mountPoints)
                {
                    if (mp != null)
                    {
                        fx.SetMountPoint(i++, mp.transform);
                    }
                    else
                    {
                        Debug.LogError("Null mount point for '" + entry.EntryName + "'");
                    }
                }

                // Too few points only logs an error; the effect still plays.
                if (i < fx.MountPointsCount)
                {
                    Debug.LogError("Not enougth mount points for '" + entry.EntryName + "'");
                }
            }

            pfx = new PlayingFX(poolObject);
            _playingFxs.Add(entryName, pfx.Play());
        }

        public void Stop(string entryName)
        {
            Debug.LogWarning("Stop " + entryName);

            PlayingFX pfx;
            if (_playingFxs.TryGetValue(entryName, out pfx))
            {
                pfx.Stop();
                _playingFxs.Remove(entryName);
            }
        }

        public int GetMountPointsCount(string entryName)
        {
            // find entry
            var entry = _containerEntries.FirstOrDefault(ci => ci.EntryName == entryName);
            if (entry != null)
            {
                IMountableFX fx = GetMountableFX(entry);
                if (fx != null)
                {
                    return fx.MountPointsCount;
                }
            }
            // Unknown entries and prefabs without IMountableFX report 1, which matches the
            // single-mount-point default in CompositeFXEvent.
            return 1;
        }

        static private IMountableFX GetMountableFX(FXContainerEntry entry)
        {
            // check mountable
            Component[] fxes = entry.PrefabFX.gameObject.GetComponents(typeof(IMountableFX));
            // Only the first IMountableFX component on the prefab's root object is used.
            return (fxes != null && fxes.Length > 0) ? fxes[0] as IMountableFX : null;
        }
    }
}
