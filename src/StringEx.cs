/*
 * Takes a substring by UTF-16 index and length without splitting surrogate pairs or combining
 * sequences.
 */
using System;
using System.Text;
using System.Globalization;

public static class StringEx {
    public static string UnicodeSafeSubstring(this string str, int startIndex, int length) {
        if (str == null) {
            throw new ArgumentNullException("str");
        }
        if (startIndex < 0 || startIndex > str.Length) {
            throw new ArgumentOutOfRangeException("startIndex");
        }
        if (length < 0) {
            throw new ArgumentOutOfRangeException("length");
        }

        if (startIndex + length > str.Length) {
            throw new ArgumentOutOfRangeException("length");
        }

        if (length == 0) {
            return String.Empty;
        }
        
        var sb = new StringBuilder(length);
        var max = startIndex + length;
        // Arguments are checked in code units, but whole text elements are appended from
        // startIndex on. The last element may run past max: for 😀a with start 0 and length 1, the
        // two-unit emoji is kept whole.
        var enumerator = StringInfo.GetTextElementEnumerator(str, startIndex);
        while (enumerator.MoveNext()) {
            if (startIndex >= max) {
                break;
            }
            var s = enumerator.GetTextElement();
            startIndex += s.Length;
            // A start inside a pair or after a base char first yields a lone low surrogate or
            // mark. It is dropped but still counts toward the length.
            if (sb.Length == 0) {
                if (Char.IsLowSurrogate(s[0])) {
                    continue;
                } else {
                    var category = Char.GetUnicodeCategory(s, 0);
                    if (category == UnicodeCategory.NonSpacingMark || category == UnicodeCategory.SpacingCombiningMark || category == UnicodeCategory.EnclosingMark) {
                        continue;
                    }
                }
            }
            sb.Append(s);
        }
        return sb.ToString();
    }
}
