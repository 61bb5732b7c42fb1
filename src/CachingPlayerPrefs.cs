using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A write-through cache over PlayerPrefs. GetInt also caches misses with their default value, so a
/// later GetInt with a different default still returns the first one.
/// </summary>
public class CachingPlayerPrefs
{
    private readonly Dictionary<string, int> cache = new Dictionary<string, int>();

    public void DeleteKey(string key)
    {
        cache.Remove(key);
        PlayerPrefs.DeleteKey(key);
    }

    public bool HasKey(string key)
    {
        // The cache also holds defaults of keys never saved, so only the storage can tell.
        return PlayerPrefs.HasKey(key);
    }

    public void SetInt(string key, int value)
    {
        cache[key] = value;
        PlayerPrefs.SetInt(key, value);
    }

    public int GetInt(string key, int defaultVal)
    {
        if (cache.ContainsKey(key))
            return cache[key];
        int value = PlayerPrefs.GetInt(key, defaultVal);
        cache[key] = value;
        return value;
    }
}
