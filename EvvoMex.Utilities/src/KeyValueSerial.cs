/*
 * Stores key-value pairs as a List of a struct with public settable members. XmlSerializer writes
 * each pair under the element name KeyValuePairSerializable. Dictionary-style lookups are added on
 * top and work by linear scan. Keys are not kept unique: List.Add accepts duplicates, and lookups
 * and removal act on the first match only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace EvvoMex.Utilities
{
    public class KeyedList<TKey, TValue> : List<KeyValueSerial<TKey, TValue>>
    {
        public TValue GetValue(TKey Key)
        {
            foreach (KeyValueSerial<TKey, TValue> kvp in this)
            {
                // If a stored key is null, calling Equals on it throws NullReferenceException.
                if (kvp.Key.Equals(Key))
                    return kvp.Value;
            }
            throw new KeyNotFoundException("Key not found");
        }

        public void RemoveValue(TKey Key)
        {
            foreach (KeyValueSerial<TKey, TValue> kvp in this)
            {
                if (kvp.Key.Equals(Key))
                {
                    // Returning right after Remove matters: continuing to enumerate the modified
                    // list would throw InvalidOperationException.
                    this.Remove(kvp);
                    return;
                }
            }
            throw new KeyNotFoundException("Key not found");
        }

        public List<TKey> GetKeys()
        {
            // Distinct is needed because the list may hold the same key more than once.
            return this.Select(kvp => kvp.Key).Distinct().ToList();
        }

        public bool ContainsKey(TKey Key)
        {
            return this.Any(o => o.Key.Equals(Key));
        }
    }

    [Serializable]
    [XmlType(TypeName = "KeyValuePairSerializable")]
    public struct KeyValueSerial<K, V>
    {
        public K Key { get; set; }

        public V Value { get; set; }

        public KeyValueSerial(K key, V value)
        {
            Key = key;
            Value = value;
        }
    }
}
