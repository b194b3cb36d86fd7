using System.Collections.Generic;

namespace Assets.tellador.CommonTools.Utils
{
    /// <summary>
    /// A dictionary kept in an asset, whose keys compare through the comparer it is built with.
    /// </summary>
    [System.Serializable]
    public class SerializeDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public SerializeDictionary(IEqualityComparer<TKey> comparer) : base(comparer)
        {
        }
    }
}
