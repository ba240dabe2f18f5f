/*
 * Holds one key and one value as public fields Unity can serialize.
 */
using System;

/// <summary>
/// 可序列化的键值对
/// </summary>
[Serializable]
public class KVP<K, V>
{
    public K key;
    public V value;

    public KVP(K key, V value)
    {
        this.key = key;
        this.value = value;
    }
}
