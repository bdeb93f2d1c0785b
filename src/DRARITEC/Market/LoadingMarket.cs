/*
 * Downloads a per-language set of market files listed in a JSON manifest into persistent storage,
 * then raises Done with the name of the HTML page. The coroutine fetches the manifest and compares
 * each entry's version with the versions saved in PlayerPrefs under a per-language key. It then
 * downloads and writes each changed file one at a time and records each saved version. URLs come
 * from GetFileUrl, which points at streaming assets when the device has no network and at the
 * remote root otherwise. Done receives null when the manifest cannot be fetched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DRARITEC.Generic;
using Newtonsoft.Json;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.Market
{
    public class LoadingMarket : SceneObject
    {
        /// <summary>
        /// Raised at most once per run: with null if the manifest failed, otherwise with
        /// _indexHtml.
        /// </summary>
        public event Action<string> Done;

        /// <summary>
        /// Also the first segment of both download URLs and the local save folder; MarketController
        /// reads it through Folder to rebuild the saved page's path.
        /// </summary>
        private const string _folder = "MarketV2";

        [SerializeField] private bool _loadingAtStart;

        [SerializeField] private string _root = "http://cdn.studio.example";
        [SerializeField] protected string _manifestFileName = "files.json";

        /// <summary>
        /// Holds the last manifest key containing ".html" seen so far; it is not reset between
        /// runs, so a run without such a key reports the previous one.
        /// </summary>
        string _indexHtml;

        public string Folder
        {
            get { return _folder; }
        }

        private void Start()
        {
            if (_loadingAtStart)
            {
                StartLoading();
            }
        }

        /// <summary>
        /// Each call starts its own coroutine; nothing stops two runs from overlapping.
        /// </summary>
        public void StartLoading()
        {
            StartCoroutine(PerformDownload());
        }
        private string Language
        {
            // Every language other than Russian maps to "en"; the value picks the URL segment, the
            // save subfolder and the PlayerPrefs key.
            get { return Application.systemLanguage == SystemLanguage.Russian ? "ru" : "en"; }
        }


        private IEnumerator PerformDownload()
        {
            string manifestUrl = GetManifestUrl();
            WWW manifestWww = new WWW(manifestUrl);
            yield return manifestWww;
            if (!string.IsNullOrEmpty(manifestWww.error))
            {
                Debug.LogError(string.Format("[Market] Manifest {0} not found", manifestUrl));
                // Done without a page, so the listener can drop what it prepared and try again later.
                if (Done != null)
                {
                    Done(null);
                }
                yield break;
            }

            string manifestJson = manifestWww.text;
            Debug.Log("[Market] Manifest downloaded: " + manifestJson);

            // The manifest maps a file name to an integer version, e.g. {"index.html": 3}.
            Dictionary<string, int> files = JsonConvert.DeserializeObject<Dictionary<string, int>>(manifestJson);

            Dictionary<string, int> marketFiles = new Dictionary<string, int>();
            if (PlayerPrefs.HasKey(string.Format("marketFiles_{0}", Language)))
            {
                marketFiles = JsonConvert.DeserializeObject<Dictionary<string, int>>(PlayerPrefs.GetString(string.Format("marketFiles_{0}", Language)));
            }

            string saveFolder = string.Format("{0}/{1}/{2}", Application.persistentDataPath, _folder, Language);
            CreateDirectoryIfNeeded(saveFolder);

            foreach (string filename in files.Keys)
            {
                // Checked before the version skip, so an unchanged page is still reported through
                // Done.
                if (filename.Contains(".html"))
                {
                    _indexHtml = filename;
                }

                // Example: stored 3 and manifest 3 skips the file, manifest 4 downloads it; a
                // stored version above the manifest's also skips.
                if (marketFiles.ContainsKey(filename) && marketFiles[filename] >= files[filename])
                {
                    Debug.Log(string.Format("[Market] File {0} not changed", filename));
                    continue;
                }

                string pathSave = Path.Combine(saveFolder, filename);
                // Rejects names such as "../x" that resolve outside the save folder, and rooted
                // names, which Path.Combine returns unchanged.
                if (!IsInsideFolder(saveFolder, pathSave))
                {
                    Debug.LogError("[Market] Invalid file name in manifest: " + filename);
                    continue;
                }


                string url = GetFileUrl(filename);
                WWW www = new WWW(url);
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogError("[Market] Can't download file " + url + ": " + www.error);
                    // The stored version stays as it was, so this file is tried again on the next
                    // run.
                    continue;
                }

                Debug.Log("[Market] File " + filename + " successfully downloaded from " + url);

                byte[] fileBytes;
                // HTML is re-encoded from the decoded text as UTF-8; every other file is written
                // as the raw bytes received.
                if (filename.Contains(".html"))
                {
                    string str = www.text;
                    fileBytes = Encoding.UTF8.GetBytes(str);
                }
                else
                    fileBytes = www.bytes;

                // File.Create overwrites any earlier copy.
                FileStream fileStream = File.Create(pathSave);
                fileStream.Write(fileBytes, 0, fileBytes.Length);
                fileStream.Close();
                Debug.Log("[Market] File " + filename + " was saved to " + pathSave);
                // The version is recorded only after the write has finished.
                marketFiles[filename] = files[filename];
            }

            // Only the saved files' versions are kept, so a file that failed is downloaded next time.
            PlayerPrefs.SetString(string.Format("marketFiles_{0}", Language), JsonConvert.SerializeObject(marketFiles));
            PlayerPrefs.Save();

            if (Done != null)
            {
                Done(_indexHtml);
            }
        }

        private string GetManifestUrl()
        {
            // The manifest name always gets the "android_" prefix, e.g. "android_files.json",
            // whatever the platform.
            return GetFileUrl("android_" + _manifestFileName);
        }

        private string GetFileUrl(string fileName)
        {
            string name = string.Format("{0}/{1}/{2}", _folder, Language, fileName);
            // Example offline: streamingAssetsPath/MarketV2/en/index.html; online:
            // _root/bundleIdentifier/MarketV2/en/index.html.
            name = Application.internetReachability == NetworkReachability.NotReachable
                ? Path.Combine(Application.streamingAssetsPath, name)
                : string.Format("{0}/{1}/{2}", _root, Application.bundleIdentifier, name);

            return name;
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // The trailing separator stops a sibling folder such as "en2" from matching the prefix
            // "en".
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                                + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.Ordinal);
        }

        private void CreateDirectoryIfNeeded(string directoryName)
        {
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
        }
    }
}
