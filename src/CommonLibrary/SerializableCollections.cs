using System.Collections.Generic;

namespace SMSCenter.Utils
{
    /// <summary>
    /// A dictionary the settings and provider classes keep their maps in.
    /// </summary>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }

    /// <summary>
    /// A list the settings and provider classes keep their items in.
    /// </summary>
    public class SerializableList<T> : List<T>
    {
    }
}
