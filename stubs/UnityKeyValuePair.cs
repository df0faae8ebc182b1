// Stand-in for the serializable key/value pair class that the settings and career data use.
using System;

[Serializable]
public class UnityKeyValuePair<K, V>
{
	public K Key;
	public V Value;

	public UnityKeyValuePair(K key, V value)
	{
		Key = key;
		Value = value;
	}
}
