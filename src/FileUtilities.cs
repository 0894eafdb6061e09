using FullSerializer;
using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Saves and loads objects as JSON files. With a key, the file's UTF-8 bytes are XORed with the key's.
/// </summary>
public static class FileUtilities
{
    public static fsSerializer JSONSerializer = new fsSerializer();

    public static string GetWritablePath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name);
    }

    /// <summary>
    /// A write that fails is logged, not thrown.
    /// </summary>
    public static void SerializeObjectToFile<T>(T obj, string path, string key = null)
    {
        try
        {
            fsData data;
            JSONSerializer.TrySerialize<T>(obj, out data);
            File.WriteAllBytes(path, Xor(Encoding.UTF8.GetBytes(fsJsonPrinter.CompressedJson(data)), key));
        }
        catch (Exception e)
        {
            Debug.LogError("Could not save " + path + ": " + e.Message);
        }
    }

    /// <summary>
    /// A missing or unreadable file gives null.
    /// </summary>
    public static T DeserializeObjectFromFile<T>(string path, string key = null) where T : class
    {
        if (!File.Exists(path))
        {
            return null;
        }
        T result = null;
        fsData data;
        return fsJsonParser.Parse(Encoding.UTF8.GetString(Xor(File.ReadAllBytes(path), key)), out data).Failed
            || JSONSerializer.TryDeserialize<T>(data, ref result).Failed ? null : result;
    }

    private static byte[] Xor(byte[] bytes, string key)
    {
        if (!String.IsNullOrEmpty(key))
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] ^= keyBytes[i % keyBytes.Length];
            }
        }
        return bytes;
    }
}
