// Stand-in for Easy Save 3's file API (ES3, ES3File): one JSON file per path, each key holding a typed value.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class ES3
{
    public static void Save<T>(string key, T value, string filePath)
    {
        var root = ES3File.ReadFile(filePath);
        root[key] = ES3Serializer.ToEntry(value, typeof(T));
        ES3File.WriteFile(filePath, root);
    }

    public static T Load<T>(string key, string filePath)
    {
        if (!FileExists(filePath))
        {
            throw new FileNotFoundException("File \"" + filePath + "\" could not be found.");
        }
        return new ES3File(filePath).Load<T>(key);
    }

    public static T Load<T>(string key, string filePath, T defaultValue)
    {
        return new ES3File(filePath).Load(key, defaultValue);
    }

    public static bool FileExists(string filePath)
    {
        return File.Exists(ES3File.FullPath(filePath));
    }

    public static void DeleteFile(string filePath)
    {
        if (FileExists(filePath))
        {
            File.Delete(ES3File.FullPath(filePath));
        }
    }
}

public class ES3File
{
    private readonly string path;
    private readonly JObject cache;

    public ES3File()
    {
        cache = new JObject();
    }

    public ES3File(string filePath)
    {
        path = filePath;
        cache = ReadFile(filePath);
    }

    public void Save<T>(string key, T value)
    {
        cache[key] = ES3Serializer.ToEntry(value, typeof(T));
    }

    public T Load<T>(string key)
    {
        if (!(cache[key] is JObject entry))
        {
            throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + path + "\".");
        }
        return (T)ES3Serializer.FromEntry(entry, typeof(T));
    }

    public T Load<T>(string key, T defaultValue)
    {
        return KeyExists(key) ? Load<T>(key) : defaultValue;
    }

    public bool KeyExists(string key)
    {
        return cache[key] != null;
    }

    /// <summary>
    /// Writes the cached keys into the file, keeping the keys the file already holds that the cache does not.
    /// </summary>
    public void Sync(string filePath)
    {
        var root = ReadFile(filePath);
        foreach (var property in cache.Properties())
        {
            root[property.Name] = property.Value.DeepClone();
        }
        WriteFile(filePath, root);
    }

    internal static string FullPath(string filePath)
    {
        return System.IO.Path.IsPathRooted(filePath) ? filePath : System.IO.Path.Combine(Application.persistentDataPath, filePath);
    }

    internal static JObject ReadFile(string filePath)
    {
        string fullPath = FullPath(filePath);
        return File.Exists(fullPath) ? JObject.Parse(File.ReadAllText(fullPath)) : new JObject();
    }

    internal static void WriteFile(string filePath, JObject root)
    {
        string fullPath = FullPath(filePath);
        string folder = System.IO.Path.GetDirectoryName(fullPath);
        if (!string.IsNullOrEmpty(folder))
        {
            Directory.CreateDirectory(folder);
        }
        File.WriteAllText(fullPath, root.ToString(Formatting.Indented));
    }
}
