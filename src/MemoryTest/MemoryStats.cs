/*
 * Shows managed, resident and virtual memory sizes in a UI text each frame. It also offers
 * handlers that collect garbage, unload unused assets and load a scene by name. Awake calls
 * Destroy on its own game object.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MemoryTest
{
    public class MemoryStats : MonoBehaviour {

        [SerializeField] private Text _text;

        [DllImport("__Internal")]
        private static extern long _getAppResidentSize();

        [DllImport("__Internal")]
        private static extern long _getAppVirtualSize();

        public void Awake() {
            Destroy(gameObject);
        }

        public void Update() {
            _text.text = GetMemoryStatus();
        }

        public void CallGCCollect() {
            Debug.Log("Collecting garbage");
            GC.Collect();
        }

        public void CallUnloadUnusedAssets() {
            Debug.Log("Unloading unused assets");
            Resources.UnloadUnusedAssets();
        }

        public void LoadLocation(string loc) {
            Debug.Log("Loading scene " + loc);
            SceneManager.LoadScene(loc);
        }

        private string GetMemoryStatus() {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Managed Memory = " + BytesToString(GC.GetTotalMemory(false)));
            sb.AppendLine("Resident Size = " + BytesToString(GetAppResidentSize()));
            sb.AppendLine("Virtual Size = " + BytesToString(GetAppVirtualSize()));
            return sb.ToString();
        }

        /// <summary>
        /// Divides in 1024 steps and truncates; e.g. 1536 bytes is 1.5 kB and shows as "1 KB",
        /// while 500 bytes stays in bytes.
        /// </summary>
        private string BytesToString(long bytes) {
			float kb = bytes / 1024f;
			if (kb < 1.0f) {
				return bytes + " bytes";
			}
			float mb = kb / 1024f;
			if (mb < 1.0f) {
				return (int) kb + " KB";
			}
			return (int) mb + " MB";
		}
        /// <summary>
        /// These return 0, so the resident and virtual lines show "0 bytes".
        /// </summary>
        long GetAppResidentSize() {
            return 0;
        }

        long GetAppVirtualSize() {
            return 0;
        }
    }
}
