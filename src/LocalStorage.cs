/*
 * Persists one MessagePack value, LZ4-compressed, in a file under Application.persistentDataPath.
 * Loading never throws: a missing file or any read or decode error yields new T(), and errors are
 * only logged. DataExists is therefore the way to tell a first run from stored data.
 */
using System;
using MessagePack;
using UnityEngine;
using System.IO;

public class LocalStorage<T> where T : new()
{
    private string _filePath;
    public LocalStorage(string filePath)
    {
        _filePath = filePath;
    }

    public bool DataExists()
    {
        var path = $"{Application.persistentDataPath}/{_filePath}";
        return File.Exists(path);
    }

    public T LoadData()
    {
        var path = $"{Application.persistentDataPath}/{_filePath}";
        Debug.Log($"Persistent Path {path}");
        if (File.Exists(path))
        {
            try
            {
                byte[] binaryData = File.ReadAllBytes(path);
                return LZ4MessagePackSerializer.Deserialize<T>(binaryData);
            }
            catch (Exception e)
            {
                Debug.LogError("GameModel loadData Error: " + e);
            }
        }

        return new T();
    }

    public void SaveData(T data)
    {
        var path = $"{Application.persistentDataPath}/{_filePath}";

        try
        {
            var binaryData = MessagePack.LZ4MessagePackSerializer.Serialize(data);

            // Overwrites the whole file. Failures are logged and swallowed, so callers get no sign
            // that the save was lost.
            File.WriteAllBytes(path, binaryData);
        }
        catch (Exception e)
        {
            Debug.LogError("GameModel saveData Error: " + e);
        }
    }
}
