using System.IO;
using DRARITEC.Album;
using Newtonsoft.Json;
using UnityEngine;

namespace DRARITEC.State
{
    /// <summary>
    /// Keeps the AlbumData as JSON in persistentDataPath/Album.json; sticker packs keep their kind
    /// through type names.
    /// </summary>
    public class FileAlbumSerializer : IAlbumSerializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "Album.json"); }
        }

        public void Save(AlbumData albumState)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(albumState, Formatting.Indented, Settings));
        }

        /// <summary>
        /// Returns null when nothing is saved.
        /// </summary>
        public AlbumData Load()
        {
            return File.Exists(FilePath) ? JsonConvert.DeserializeObject<AlbumData>(File.ReadAllText(FilePath), Settings) : null;
        }
    }
}
