using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace DRARITEC.State
{
    /// <summary>
    /// Keeps the GameState as JSON in persistentDataPath/GameState.json. [Serializable] structs such
    /// as Vector3 are written as their fields.
    /// </summary>
    public class FileStateSerializer : IStateSerializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false }
        };

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "GameState.json"); }
        }

        public bool IsClear
        {
            get { return !File.Exists(FilePath); }
        }

        public void Save(GameState state)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(state, Formatting.Indented, Settings));
        }

        /// <summary>
        /// Returns null when nothing is saved.
        /// </summary>
        public GameState Load()
        {
            return IsClear ? null : JsonConvert.DeserializeObject<GameState>(File.ReadAllText(FilePath), Settings);
        }

        public void Reset()
        {
            File.Delete(FilePath);
        }
    }
}
