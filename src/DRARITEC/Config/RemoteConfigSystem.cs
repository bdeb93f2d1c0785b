/*
 * Keeps game configuration, localization and quest files in the persistent data folder current
 * from two sources: text assets bundled in Resources and files downloaded from a remote base path.
 * CopyDataFromResourcesToPersistent seeds or refreshes the persistent copies from the bundle. The
 * coroutines LoadLocalization and LoadConfigsCoroutine then check reachability with a ping, fetch
 * version files, compare them with the persisted ones and download only newer data. Quest and
 * localization versions are JSON maps from a file key to an integer, and each persisted version
 * file is written after the data it describes. Read helpers let other code load quest JSON per
 * location from either source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DRARITEC.DormeNo;
using DRARITEC.DormeNo.Quest;
using DRARITEC.Model;
using DRARITEC.Notifications;
using Ionic.Zlib;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using UnityDI;
using UnityUi.Localization;

namespace DRARITEC.Config
{
    public class RemoteConfigSystem:IDependent
    {
        /// <summary>
        /// Base prefix for every remote request; GetDataFromRemote and GetDataBytesFromRemote
        /// append a relative path such as Quests/QuestsVersion.txt.
        /// </summary>
        const string WebRecourcePatch = "http://cdn.gamestudio.example/com.example.game/Update3/";

		private const string QuestVersionsKey = "QuestVersionsLocal";

        /// <summary>
        /// Filled by the UnityDI container; Container must be set before LoadConfigsCoroutine runs,
        /// since that coroutine resolves GameModel from it.
        /// </summary>
        [Dependency]
        public NotificationManager NotificationManager { get; set; }
        [Dependency]
        public Container Container { get; set; }
        
        /// <summary>
        /// Starts a GET for the base prefix plus path, logs progress, and fails with a timeout
        /// after timeOut milliseconds (500 by default). ToYieldInstruction(false) keeps a failure
        /// in HasError and Error instead of throwing, so callers yield the instruction and then
        /// inspect it; null is returned when the error flag is already set here.
        /// </summary>
        ObservableYieldInstruction<string> GetDataFromRemote(string path, int timeOut = 500)
        {
            var myProgress = new Progress<float>(p =>
            {
                Debug.Log(p);
            });
            
            var request = ObservableWWW.Get(WebRecourcePatch + path, null, myProgress).Timeout(TimeSpan.FromMilliseconds(timeOut)).ToYieldInstruction(false);
        
            if (request.HasError)
            {
                Debug.Log(request.Error);
                return null;
            }
            
            return request;
        }
        
        /// <summary>
        /// Same as GetDataFromRemote but yields the raw response bytes, used for localization and
        /// quest files that are saved to disk unchanged.
        /// </summary>
        ObservableYieldInstruction<byte[]> GetDataBytesFromRemote(string path, int timeOut = 500)
        {
            var myProgress = new Progress<float>(p =>
            {
                Debug.Log(p);
            });
            
            var request = ObservableWWW.GetAndGetBytes(WebRecourcePatch + path, null, myProgress).Timeout(TimeSpan.FromMilliseconds(timeOut)).ToYieldInstruction(false);
        
            if (request.HasError)
            {
                Debug.Log(request.Error);
                return null;
            }
            
            return request;
        }

        /// <summary>
        /// Coroutine that refreshes the localization file. Each version file is a Versions object
        /// whose first VersionsData entry pairs a file name with an integer version. If the
        /// persisted version is lower, the file named by the server key plus .txt is downloaded.
        /// Example: local {Loc:3} and server {Loc:4} lead to downloading Loc.txt; an equal or
        /// higher local version skips the download.
        /// </summary>
        public IEnumerator LoadLocalization()
        {
            if (!CheckConnection())
                yield break;

            Debug.Log("[RemoteConfig] Loading...");
            var locVer = GetDataFromRemote("Localization/LocalizationVersionUnicode.txt");
            yield return locVer;

            KeyValuePair<string, int> localLocVer, serverLocVer;
            // Any failure reading either version ends the coroutine without changes, including a
            // missing local file, an empty VersionsData or an unparsable server reply.
            try
            {
                Debug.Log("[RemoteConfig] Reading localization versions");
                localLocVer =
                    GetDataFromJsonSerializedStr<DormeNo.VersionSystem.Versions>(
                            GetDataFromPersistent("/Localization/LocalizationVersion.txt"))
                        .VersionsData.First();
                Debug.Log($"[RemoteConfig] Local localization version: {{{localLocVer.Key}:{localLocVer.Value}}}");
                serverLocVer = GetDataFromJsonSerializedStr<DormeNo.VersionSystem.Versions>(locVer.Result).VersionsData
                    .First();
                Debug.Log($"[RemoteConfig] Server localization version: {{{serverLocVer.Key}:{serverLocVer.Value}}}");
            }
            catch (Exception e)
            {
                Debug.LogError("Can't read localization version: " + e);
                yield break;
            }
            
            if (localLocVer.Value < serverLocVer.Value)
            {
                var localizationData = GetDataBytesFromRemote(serverLocVer.Key + ".txt");
                yield return localizationData;
                if (localizationData.HasError)
                    yield break;
                Debug.Log("[RemoteConfig] Saving localization to persistent memory");
                // The new data goes to the localization system first and the version file is
                // written only afterward, so an interruption leaves the old version in place and
                // the download is repeated next time.
                Localization.UpdateLocalizationFile(localizationData.Result);
                Debug.Log("[RemoteConfig] Saving localization version to persistent memory");
                // Stores the server's version text verbatim, so the next comparison reads exactly
                // what the server sent.
                SaveDataToPersistent("/Localization/LocalizationVersion", Encoding.UTF8.GetBytes(locVer.Result), ".txt");
            }
        }

        private bool IsNoInternet()
        {
            Debug.Log("Ping create");
            var ping = new System.Net.NetworkInformation.Ping();
            Debug.Log("Ping send");
            var pingReply = ping.Send("208.67.222.222", 100);
            Debug.Log("Ping reply");
            return (pingReply == null || pingReply.Status != System.Net.NetworkInformation.IPStatus.Success);
        }
        /// <summary>
        /// Pings a fixed host and waits on the calling thread, adding Time.fixedDeltaTime per round
        /// and sleeping that long, until the ping finishes or the accumulated time passes 0.1
        /// seconds. With a 0.02 s step that is about five sleeps before giving up. A finished ping
        /// with a negative time also counts as no connection.
        /// </summary>
        private bool CheckConnection()
        {
            Debug.Log("Ping create");
            Ping ping = new Ping("8.8.8.8");
            float timeout = 0f;
            Debug.Log("Ping wait");
            while (!ping.isDone)
            {
                timeout += Time.fixedDeltaTime;
                
                if (timeout > 0.1f)
                {
                    Debug.Log("Ping reply - false");
                    return false;
                }
                System.Threading.Thread.Sleep((int)(Time.fixedDeltaTime * 1000));
            }
            Debug.Log("Ping reply - " + (ping.time >= 0));
            return ping.time >= 0;

        }

        /// <summary>
        /// Coroutine that downloads the energy, offer and chest offer settings in sequence and
        /// hands them to GameModel and ChestOfferTools, then brings quest files up to the server's
        /// versions. An exception while applying any of the settings ends the coroutine before the
        /// quest step.
        /// </summary>
        public IEnumerator LoadConfigsCoroutine()
        {
            var gameModel = Container.Resolve<GameModel>();
            
            if (!CheckConnection())
                yield break;
            
            #region CharacterEnergySettings

            var energySettings = GetDataFromRemote("CharactersEnergySettings.xml");
            yield return energySettings;

            var offerSettings = GetDataFromRemote("OfferSettings.xml");
            yield return offerSettings;
            
            var chestOfferSettings = GetDataFromRemote("ChestOfferSettings.xml");
            yield return chestOfferSettings;
            try
            {
                Debug.Log("[RemoteConfig] Downloading CharactersEnergySettings");
                gameModel.OnEnergySettingsLoaded(energySettings.Result);
                Debug.Log("[RemoteConfig] Downloading OfferSettings");
                gameModel.OnOfferSettingsLoaded(offerSettings.Result);
            }
            catch
            {
                yield break;
            }
            try
            {
                Debug.Log("[RemoteConfig] Downloading ChestOfferSettings");
                ChestOfferTools.SetChestOfferSettings(chestOfferSettings.Result);
            }
            catch
            {
                yield break;
            }

            #endregion
            var hasNewVersion = false;
            Debug.Log("Downloading QuestsVersion :");
            
            // The server quest version map is compared key by key with the persisted one; keys
            // missing locally or with a lower local number go into versionsToDownload.
            var res = GetDataFromRemote("Quests/QuestsVersion.txt");
            yield return res;
            var versionsToDownload = new QuestVersions();
            var serverVersions = new QuestVersions();
            // Read outside the try blocks, so an exception from a missing or unreadable local
            // version file is not caught here.
            var localVersions = GetDataFromJsonSerializedStr<QuestVersions>(GetDataFromPersistent("/Quests/QuestsVersion.txt"));
            try
            {
                serverVersions = GetDataFromJsonSerializedStr<QuestVersions>(res.Result);
            }
            catch
            {
                yield break;
            }
            
            foreach (var key in serverVersions.Versions.Keys)
            {
                // Keys become file paths, so a key that would resolve outside the Quests folder is
                // ignored and is neither downloaded nor recorded.
                if (!IsInsideQuestsFolder(key))
                {
                    Debug.LogWarning("[RemoteConfig] Skipping quest key outside quests folder: " + key);
                    continue;
                }
                if (localVersions.Versions.ContainsKey(key))
                {
                    if (localVersions.Versions[key] < serverVersions.Versions[key])
                    {
                        hasNewVersion = true;
                        versionsToDownload.Versions.Add(key, serverVersions.Versions[key]);
                    }
                }
                else
                {
                    hasNewVersion = true;
                    versionsToDownload.Versions.Add(key, serverVersions.Versions[key]);
                }
            }
            // Files are downloaded one at a time, in the dictionary's key order.
            foreach (var keyToDownload in versionsToDownload.Versions.Keys)
            {
                Debug.Log("Downloading quest data: http://cdn.gamestudio.example/com.example.game/Update3/Quests/" + keyToDownload + ".txt");
                var questData = GetDataBytesFromRemote("Quests/" + keyToDownload + ".txt");
                yield return questData;
                try
                {
                    // The download is parsed as a list of QuestStepData only as a check and the
                    // result is discarded. A parse failure stops the whole loop, so this key and
                    // every later one keep their old local version.
                    JsonUtils.GetObjectFromJson<List<QuestStepData>>(Encoding.UTF8.GetString(questData.Result));
                }
                catch
                {
                    break;
                }
                SaveDataToPersistent("/Quests/" + keyToDownload, questData.Result);
                // A version is kept only once its file is saved, so a failed download is retried.
                localVersions.Versions[keyToDownload] = versionsToDownload.Versions[keyToDownload];
            }
            // hasNewVersion is set whenever any key needed updating, even if its download then
            // failed; the saved map is localVersions, which holds new numbers only for keys whose
            // files were written.
            if (hasNewVersion)
            {
                Debug.Log("Has new version");
                // Serialized with TypeNameHandling.All, so the file carries type metadata
                // alongside the version map.
                var serverQuestVersions = JsonUtils.GetJsonString(localVersions, TypeNameHandling.All, new DefaultContractResolver());
                SaveDataToPersistent("/Quests/QuestsVersion", Encoding.UTF8.GetBytes(serverQuestVersions));
            }
        }

        /// <summary>
        /// Resolves the quest file path a key would produce and checks that it still lies under the
        /// persistent Quests folder. Example: key Forest/Q1 resolves to .../Quests/Forest/Q1.txt
        /// and passes, while key ../x resolves to .../x.txt and fails. The base gets a trailing
        /// separator so a sibling folder such as QuestsOld does not match by prefix; null or empty
        /// keys are rejected.
        /// </summary>
        private bool IsInsideQuestsFolder(string key)
        {
            if (string.IsNullOrEmpty(key))
                return false;
            var basePath = Path.GetFullPath(Application.persistentDataPath + "/Quests")
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Application.persistentDataPath + "/Quests/" + key + ".txt");
            return fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }

        /// <summary>
        /// Writes bytes to the persistent folder at path plus fileExtension, creating missing
        /// directories. Null data writes nothing, so callers can pass a missing Resources asset
        /// straight through. Paths are given without an extension: /Quests/QuestsVersion becomes
        /// QuestsVersion.txt.
        /// </summary>
        private void SaveDataToPersistent(string path, byte[] data, string fileExtension = ".txt")
        {
            if (data == null)
                return;
            var persistentPath = Application.persistentDataPath + path + fileExtension;
            var directoryName = Path.GetDirectoryName(persistentPath);
            if (String.IsNullOrEmpty(directoryName))
                return;
            Directory.CreateDirectory(directoryName);
            File.WriteAllBytes(persistentPath, data);
        }

        private bool PersistentDataExists(string path, string fileExtension = ".txt")
        {
            var persistentPath = Application.persistentDataPath + path + fileExtension;
            return File.Exists(persistentPath);
        }

        /// <summary>
        /// Reads every file directly inside the folder as UTF-8 text. Directory.GetFiles promises
        /// no order, so paths are sorted ordinally to give callers the same sequence on every
        /// platform. A missing folder throws.
        /// </summary>
        private List<string> GetDataSetFromPersistent(string path)
        {
            var resultSet = new List<string>();
            var persistentPath = Application.persistentDataPath + path;
            var persitentFiles = Directory.GetFiles(persistentPath).OrderBy(f => f, StringComparer.Ordinal);
            foreach (var file in persitentFiles)
            {
                var str = File.ReadAllText(file, Encoding.UTF8);
                resultSet.Add(str);
            }

            return resultSet;
        }

        /// <summary>
        /// Unlike SaveDataToPersistent, the path here must already include the extension; a missing
        /// file throws.
        /// </summary>
        private string GetDataFromPersistent(string path, Encoding encoding = null)
        {
            if (encoding == null)
                encoding = Encoding.UTF8;
            var persistentPath = Application.persistentDataPath + path;
            var data = File.ReadAllText(persistentPath, encoding);
            return data;
        }

        private byte[] GetDataBytesFromPersistent(string path)
        {
            var persistentPath = Application.persistentDataPath + path;
            var data = File.ReadAllBytes(persistentPath);
            return data;
        }

        /// <summary>
        /// Loads all assets under the Resources path and keeps only text assets; other asset types
        /// are skipped silently.
        /// </summary>
        private List<string> GetDataSetFromResources(string path)
        {
            var resultSet = new List<string>();
            var resFiles = Resources.LoadAll(path);
            foreach (var resFile in resFiles)
            {
                var textAsset = resFile as TextAsset;
                if (textAsset != null)
                    resultSet.Add(textAsset.text);
            }

            return resultSet;
        }

        /// <summary>
        /// Returns null when the asset is missing or is not a text asset.
        /// </summary>
        private string GetDataFromResources(string path)
        {
            var resFile = Resources.Load(path);
            var textAsset = resFile as TextAsset;
            if (textAsset != null)
                return textAsset.text;
            return null;
        }

        /// <summary>
        /// Byte counterpart of GetDataFromResources, also null when nothing usable is found;
        /// SaveDataToPersistent then writes nothing.
        /// </summary>
        private byte[] GetDataBytesFromResources(string path)
        {
            var resFile = Resources.Load(path);
            var textAsset = resFile as TextAsset;
            if (textAsset != null)
                return textAsset.bytes;
            return null;
        }

        /// <summary>
        /// Location enum names double as folder names, so each location's quests sit in
        /// /Quests/&lt;name&gt; under persistent data.
        /// </summary>
        public List<string> GetQuestsFromPersistent(Locations location)
        {
            return GetDataSetFromPersistent("/Quests/" + location);
        }

        public List<string> GetQuestsFromResources(Locations location)
        {
            return GetDataSetFromResources("Quests/" + location);
        }

        /// <summary>
        /// Seeds the persistent folder when either version file is missing, copying quest files for
        /// the seven listed locations and both bundled version files. Otherwise the bundled quest
        /// versions are compared with the persisted ones. Bundled quest files that are newer or
        /// unknown locally overwrite the persisted copies.
        /// </summary>
        public void CopyDataFromResourcesToPersistent()
        {
            if (!PersistentDataExists("/Quests/QuestsVersion") || !PersistentDataExists("/Localization/LocalizationVersion"))
            {
                Debug.Log("[RemoteConfig] Copying data to persistent folder");
                var locations = new List<Locations>
                {
                    Locations.LOC_Cave2,
                    Locations.LOC_Cliffs,
                    Locations.LOC_Forest,
                    Locations.LOC_Glade,
                    Locations.LOC_Hills,
                    Locations.LOC_Winter,
                    Locations.LOC_Swamp
                };
                foreach (var location in locations)
                {
                    CopyQuestsFromResourcesToPersistent(location);
                }

                var serverQuestVersions = GetDataBytesFromResources("Quests/QuestsVersion");
                SaveDataToPersistent("/Quests/QuestsVersion", serverQuestVersions);
                var localizationVersion = GetDataBytesFromResources("Localization/LocalizationVersion");
                SaveDataToPersistent("/Localization/LocalizationVersion", localizationVersion);
            }
            else
            {
                string localQuestVersions;
                var localQuestVersionsPath = Application.persistentDataPath + "/Quests/QuestsVersion.txt";
                localQuestVersions = File.ReadAllText(localQuestVersionsPath);

                var serverQuestVersionsFile =
                    Resources.Load("Quests/QuestsVersion") as TextAsset;

                var localVersions = JsonUtils.GetObjectFromJson<QuestVersions>(localQuestVersions);
                var serverVersions = JsonUtils.GetObjectFromJson<QuestVersions>(serverQuestVersionsFile.text);

                var hasNewVersion = false;
                foreach (var version in serverVersions.Versions)
                {
                    var key = version.Key;
                    if (!localVersions.Versions.ContainsKey(key) || version.Value > localVersions.Versions[key])
                    {
                        hasNewVersion = true;

                        var serverQuestData = Resources.Load(string.Format("Quests/{0}", key)) as TextAsset;
                        SaveDataToPersistent("/Quests/" + key, serverQuestData.bytes);
                    }
                }

                // When anything was copied, the bundled version file replaces the persisted one as
                // a whole; the localization version is not touched in this branch.
                if (hasNewVersion)
                {
                    var serverQuestVersions = GetDataBytesFromResources("Quests/QuestsVersion");
                    SaveDataToPersistent("/Quests/QuestsVersion", serverQuestVersions);
                }
                else
                {
                    Debug.Log("[RemoteConfig] Data already exist in persistent folder");
                }
            }
        }

        private void CopyQuestsFromResourcesToPersistent(Locations location)
        {
            var resFiles = Resources.LoadAll("Quests/" + location);
            foreach (var resFile in resFiles)
            {
                var textAsset = resFile as TextAsset;
                // Each text asset is saved in its location folder under its asset name plus .txt;
                // assets of other types are skipped.
                if (textAsset != null)
                    SaveDataToPersistent("/Quests/" + location + "/" + textAsset.name, textAsset.bytes);
            }
        }

        /// <summary>
        /// Thin wrapper over JsonUtils.GetObjectFromJson; parse exceptions reach the caller, which
        /// is what the try blocks in the coroutines catch.
        /// </summary>
        T GetDataFromJsonSerializedStr<T>(string dataStr)
        {
            var data = JsonUtils.GetObjectFromJson<T>(dataStr);
            return data;
        }

        /// <summary>
        /// Required by IDependent; nothing runs after injection.
        /// </summary>
        public void OnInjected()
        {
        }
    }
}
