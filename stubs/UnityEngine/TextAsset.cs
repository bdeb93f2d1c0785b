// Engine stand-in: UnityEngine.TextAsset, the contents of a text or binary file under Resources.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] bytes) => _bytes = bytes;

        public byte[] bytes => _bytes;
        public string text => new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF');
        public override string ToString() => text;
    }
}
