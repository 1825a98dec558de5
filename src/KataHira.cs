/*
 * Normalizes Japanese kana. Halfwidth katakana and halfwidth punctuation are widened to full-width
 * forms, and small kana are enlarged. Hiragana and katakana are converted into each other by
 * shifting code points. Normalize chains the widening with the hiragana-to-katakana shift, so
 * mixed input ends up as full-width katakana.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public static class KataHira
{
    static KataHira()
    {
        // Two-character entries pair a halfwidth letter with its voicing mark. They come before
        // the single letters because the regex is built from the keys in enumeration order and
        // alternation takes the first match. That way ｶﾞ becomes ガ rather than カ plus a bare mark.
        kanaMap = new Dictionary<string, string> {
            {"ｶﾞ","ガ"},
            {"ｷﾞ","ギ"},
            {"ｸﾞ","グ"},
            {"ｹﾞ","ゲ"},
            {"ｺﾞ","ゴ"},
            {"ｻﾞ","ザ"},
            {"ｼﾞ","ジ"},
            {"ｽﾞ","ズ"},
            {"ｾﾞ","ゼ"},
            {"ｿﾞ","ゾ"},
            {"ﾀﾞ","ダ"},
            {"ﾁﾞ","ヂ"},
            {"ﾂﾞ","ヅ"},
            {"ﾃﾞ","デ"},
            {"ﾄﾞ","ド"},
            {"ﾊﾞ","バ"},
            {"ﾋﾞ","ビ"},
            {"ﾌﾞ","ブ"},
            {"ﾍﾞ","ベ"},
            {"ﾎﾞ","ボ"},
            {"ﾊﾟ","パ"},
            {"ﾋﾟ","ピ"},
            {"ﾌﾟ","プ"},
            {"ﾍﾟ","ペ"},
            {"ﾎﾟ","ポ"},
            {"ｳﾞ","ヴ"},
            {"ﾜﾞ","ヷ"},
            {"ｦﾞ","ヺ"},
            {"ｱ", "ア"},
            {"ｲ", "イ"},
            {"ｳ", "ウ"},
            {"ｴ", "エ"},
            {"ｵ", "オ"},
            {"ｶ", "カ"},
            {"ｷ", "キ"},
            {"ｸ", "ク"},
            {"ｹ", "ケ"},
            {"ｺ", "コ"},
            {"ｻ", "サ"},
            {"ｼ", "シ"},
            {"ｽ", "ス"},
            {"ｾ", "セ"},
            {"ｿ", "ソ"},
            {"ﾀ", "タ"},
            {"ﾁ", "チ"},
            {"ﾂ", "ツ"},
            {"ﾃ", "テ"},
            {"ﾄ", "ト"},
            {"ﾅ", "ナ"},
            {"ﾆ", "ニ"},
            {"ﾇ", "ヌ"},
            {"ﾈ", "ネ"},
            {"ﾉ", "ノ"},
            {"ﾊ", "ハ"},
            {"ﾋ", "ヒ"},
            {"ﾌ", "フ"},
            {"ﾍ", "ヘ"},
            {"ﾎ", "ホ"},
            {"ﾏ", "マ"},
            {"ﾐ", "ミ"},
            {"ﾑ", "ム"},
            {"ﾒ", "メ"},
            {"ﾓ", "モ"},
            {"ﾔ", "ヤ"},
            {"ﾕ", "ユ"},
            {"ﾖ", "ヨ"},
            {"ﾗ", "ラ"},
            {"ﾘ", "リ"},
            {"ﾙ", "ル"},
            {"ﾚ", "レ"},
            {"ﾛ", "ロ"},
            {"ﾜ", "ワ"},
            {"ｦ", "ヲ"},
            {"ﾝ", "ン"},
            {"ｧ", "ア"},
            {"ｨ", "イ"},
            {"ｩ", "ウ"},
            {"ｪ", "エ"},
            {"ｫ", "オ"},
            {"ｯ", "ツ"},
            {"ｬ", "ヤ"},
            {"ｭ", "ユ"},
            {"ｮ", "ヨ"},
            {"｡", "。"},
            {"ァ", "ア"},
            {"ィ", "イ"},
            {"ゥ", "ウ"},
            {"ェ", "エ"},
            {"ォ", "オ"},
            {"ャ", "ヤ"},
            {"ュ", "ユ"},
            {"ョ", "ヨ"},
            {"､", "、"},
            {"ｰ", "ー"},
            {"｢", "「"},
            {"｣", "」"},
            {"･", "・"},
        };
    }
    public static Dictionary<string, string> kanaMap;
    public static Regex kanaRegex;
    public static string ToZenkakuKana(this string s)
    {
        // The regex is built lazily on first use from kanaMap's keys. Once it exists, later
        // changes to kanaMap are not picked up.
        if(kanaRegex == null)
            kanaRegex = new Regex(string.Join("|",kanaMap.Keys.ToArray()));
        return kanaRegex.Replace(s,
        m => {
            return kanaMap[m.Value];
        });
    }

    public static string ToKatakana(this string s)
    {
        // Each char in ぁ..ゖ is shifted by the fixed distance between the two blocks, so あ becomes
        // ア; other chars pass through.
        return new string(s.Select(
            c => c >= 'ぁ' && c <= 'ゖ' ? (char)(c + 'ァ' - 'ぁ') : c
        ).ToArray());
    }

    public static string ToHiragana(this string s)
    {
        // Inverse shift over ァ..ヶ. Chars beyond ヶ, such as ヷ, stay katakana.
        return new string(s.Select(
            c => c >= 'ァ' && c <= 'ヶ' ? (char)(c + 'ぁ' - 'ァ') : c
        ).ToArray());
    }

    public static string Normalize(this string s)
    {
        // Widening runs first, so small hiragana are not enlarged: ぁ only becomes small ァ, while
        // halfwidth ｧ becomes ア.
        s = ToZenkakuKana(s);
        return ToKatakana(s);
    }
}
