using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace DRARITEC.State
{
    /// <summary>
    /// Keeps the GameState as JSON in persistentDataPath/GameState.json.
    /// </summary>
    public class FileStateSerializer : IStateSerializer
    {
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
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(state, Formatting.Indented));
        }

        /// <summary>
        /// Returns null when nothing is saved.
        /// </summary>
        public GameState Load()
        {
            return IsClear ? null : JsonConvert.DeserializeObject<GameState>(File.ReadAllText(FilePath));
        }

        public void Reset()
        {
            File.Delete(FilePath);
        }
    }
}
