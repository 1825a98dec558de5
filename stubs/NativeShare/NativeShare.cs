// Stand-in for the NativeShare plug-in (the phone's share sheet). A plain stand-in: what is shared
// goes into device storage, <persistentDataPath>/shares/<n>/ (share.txt with the text and its
// subject, plus a copy of the shared file), and into NativeShare.Shared for the host's screen.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class NativeShare
{
    public class SharedItem
    {
        public string Subject, Text, File, MimeType;
    }

    /// <summary>Setup member for the host: everything shared this session, in order.</summary>
    public static readonly List<SharedItem> Shared = new List<SharedItem>();

    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText, bool animated)
    {
        var root = Path.Combine(Application.persistentDataPath, "shares");
        Directory.CreateDirectory(root);
        int n = Directory.GetDirectories(root).Select(d => int.TryParse(Path.GetFileName(d), out var i) ? i : 0).DefaultIfEmpty(0).Max() + 1;
        var folder = Path.Combine(root, n.ToString());
        Directory.CreateDirectory(folder);

        string copy = null;
        if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
        {
            copy = Path.Combine(folder, Path.GetFileName(filePath));
            File.Copy(filePath, copy, true);
        }
        else if (!string.IsNullOrEmpty(filePath)) Debug.LogWarning("NativeShare: file to share is missing: " + filePath);

        var lines = new List<string> { "subject: " + subject, "mime: " + mimeType };
        if (!string.IsNullOrEmpty(url)) lines.Add("url: " + url);
        if (copy != null) lines.Add("file: " + Path.GetFileName(copy));
        lines.Add("");
        lines.Add(body);
        File.WriteAllText(Path.Combine(folder, "share.txt"), string.Join("\n", lines) + "\n");

        Shared.Add(new SharedItem { Subject = subject, Text = body, File = copy, MimeType = mimeType });
        Debug.Log($"NativeShare: shared \"{subject}\" to {folder}");
    }
}
