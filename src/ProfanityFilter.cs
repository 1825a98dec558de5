using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Masks each word of the word list in Resources/ProfanityWords with '*'. Words match whatever the
/// kana form (KataHira.Normalize: half or full width, hiragana or katakana) and case; the rest of
/// the text stays as typed.
/// </summary>
public static class ProfanityFilter
{
    static string[] words;

    public static string Filter(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        if (words == null)
        {
            words = Resources.Load<TextAsset>("ProfanityWords").text.Split('\n')
                .Select(w => w.Trim()).Where(w => w.Length > 0 && !w.StartsWith("#"))
                .Select(w => KataHira.Normalize(w).ToLowerInvariant()).ToArray();
        }

        // One normalized character per unit of the text; a half-width voiced kana is one unit of
        // two characters.
        var normalized = new StringBuilder();
        var starts = new List<int>();
        int i = 0;
        while (i < text.Length)
        {
            int length = i + 1 < text.Length && KataHira.Normalize(text.Substring(i, 2)).Length == 1 ? 2 : 1;
            normalized.Append(KataHira.Normalize(text.Substring(i, length)).ToLowerInvariant());
            starts.Add(i);
            i += length;
        }
        starts.Add(text.Length);

        var masked = text.ToCharArray();
        string n = normalized.ToString();
        foreach (var word in words)
        {
            int at = n.IndexOf(word, StringComparison.Ordinal);
            while (at >= 0)
            {
                for (int c = starts[at]; c < starts[at + word.Length]; c++)
                {
                    masked[c] = '*';
                }
                at = n.IndexOf(word, at + word.Length, StringComparison.Ordinal);
            }
        }
        return new string(masked);
    }
}
