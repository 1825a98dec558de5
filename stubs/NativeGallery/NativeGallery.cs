// Stand-in for the NativeGallery plug-in (the phone's photo gallery). A plain stand-in: a saved
// image is copied to <persistentDataPath>/gallery/<album>/<fileName> in device storage and listed
// in NativeGallery.Saved for the host's screen.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public delegate void MediaSaveCallback(string error);

    /// <summary>Setup member for the host: the gallery paths saved this session, in order.</summary>
    public static readonly List<string> Saved = new List<string>();

    /// <summary>The callback gets null on success, else the error.</summary>
    public static void SaveImageToGallery(string existingMediaPath, string album, string fileName, MediaSaveCallback callback = null)
    {
        string error = null;
        if (!File.Exists(existingMediaPath)) error = "File not found: " + existingMediaPath;
        else
        {
            var folder = Path.Combine(Application.persistentDataPath, "gallery", album);
            Directory.CreateDirectory(folder);
            var target = Path.Combine(folder, fileName);
            File.Copy(existingMediaPath, target, true);
            Saved.Add(target);
            Debug.Log("NativeGallery: saved " + target);
        }
        if (error != null) Debug.LogWarning("NativeGallery: " + error);
        callback?.Invoke(error);
    }
}
