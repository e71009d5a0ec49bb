using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// One named reference of a ReferenceCollector.
/// </summary>
[Serializable]
public class ReferenceCollectorData
{
	public string key;
	public Object gameObject;
}

/// <summary>
/// Named references to the objects of a prefab, so scripts look them up by key instead of by
/// path. The lookup is built from data after deserialization (prefab load, Instantiate).
/// </summary>
public class ReferenceCollector : MonoBehaviour, ISerializationCallbackReceiver
{
	public List<ReferenceCollectorData> data = new List<ReferenceCollectorData>();

	private readonly Dictionary<string, Object> dict = new Dictionary<string, Object>();

	/// <summary>
	/// The object under key as T; null when the key is unknown or holds another type.
	/// </summary>
	public T Get<T>(string key) where T : class
	{
		Object obj;
		if (!dict.TryGetValue(key, out obj))
		{
			return null;
		}
		return obj as T;
	}

	public Object GetObject(string key)
	{
		Object obj;
		dict.TryGetValue(key, out obj);
		return obj;
	}

	public GameObject GetObj(string key)
	{
		return Get<GameObject>(key);
	}

	/// <summary>
	/// Drops entries with an empty key and every later entry that repeats a key.
	/// </summary>
	public void OnBeforeSerialize()
	{
		HashSet<string> seen = new HashSet<string>();
		data.RemoveAll(d => d == null || string.IsNullOrEmpty(d.key) || !seen.Add(d.key));
	}

	/// <summary>
	/// Rebuilds the key lookup from data; the first entry of a repeated key wins.
	/// </summary>
	public void OnAfterDeserialize()
	{
		dict.Clear();
		foreach (ReferenceCollectorData d in data)
		{
			if (d != null && !string.IsNullOrEmpty(d.key) && !dict.ContainsKey(d.key))
			{
				dict.Add(d.key, d.gameObject);
			}
		}
	}
}
