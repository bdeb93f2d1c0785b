// Stand-in for RotaryHeart SerializableDictionary: a plain serializable dictionary (src only imports its namespace).
using System;
using System.Collections.Generic;

namespace RotaryHeart.Lib.SerializableDictionary
{
    [Serializable]
    public class SerializableDictionaryBase<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
