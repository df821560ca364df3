/*
 * String helpers reached through several global aliases: blank checks, path and filename cleanup,
 * HTML escaping, title casing and finding how many arguments a composite format string expects.
 * The methods are independent; only SanitiseFilename uses the shared pattern, which is built once
 * when the type loads.
 */
global using StringUtils = StringExtensions;
global using StringHelper = StringExtensions;
global using StringUtil = StringExtensions;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
public static class StringExtensions
{
    /// <summary>
    /// Two alternatives: a trailing run of dots, with any invalid characters before it, or any run
    /// of invalid characters. Each match becomes one underscore, so "a..." ends as "a_".
    /// </summary>
    private static string invalidFilenameChars = $"([{Regex.Escape(new string(Path.GetInvalidFileNameChars()))}]*\\.+$)|([{Regex.Escape(new string(Path.GetInvalidFileNameChars()))}]+)";
    public static bool IsNullOrWhiteSpace(this string text)
    {
        return string.IsNullOrEmpty(text) || text.Trim().Length == 0;
    }
    public static string GetDirectoryName(this string path)
    {
        try
        {
            // Only '/' counts as a separator, so "a/b/c" gives "a/b". With no slash, Substring
            // gets -1 and throws, and the catch returns an empty string; it does the same for
            // null.
            return path.Substring(0, path.LastIndexOf('/'));
        }
        catch
        {
            return string.Empty;
        }
    }
    public static string SanitiseFilename(this string filename)
    {
        if (filename == null)
        {
            return filename;
        }
        return Regex.Replace(filename, invalidFilenameChars, "_");
    }
    public static string HtmlEncode(this string input)
    {
        if (input.IsNullOrWhiteSpace())
        {
            return input;
        }
        // A first scan stops at the first character that needs escaping, so strings with none are
        // returned without allocating.
        bool flag = false;
        string text = input;
        for (int i = 0; i < text.Length; i++)
        {
            switch (text[i])
            {
            case '<':
            case '>':
            case '"':
            case '\'':
            case '&':
            case '＜':
            case '＞':
                flag = true;
                break;
            default:
                if (text[i] > 159 && text[i] < 256)
                {
                    flag = true;
                }
                break;
            }
            if (flag)
            {
                break;
            }
        }
        if (!flag)
        {
            return input;
        }
        StringBuilder stringBuilder = new StringBuilder(input.Length);
        string text2 = input;
        for (int j = 0; j < text2.Length; j++)
        {
            char c = text2[j];
            switch (c)
            {
            case '<':
                stringBuilder.Append("&lt;");
                break;
            case '>':
                stringBuilder.Append("&gt;");
                break;
            case '"':
                stringBuilder.Append("&quot;");
                break;
            case '\'':
                stringBuilder.Append("&#39;");
                break;
            case '&':
                stringBuilder.Append("&amp;");
                break;
            default:
                switch (c)
                {
                case '＜':
                    stringBuilder.Append("&#65308;");
                    break;
                case '＞':
                    stringBuilder.Append("&#65310;");
                    break;
                default:
                    // Characters 160–255 become decimal references, so é (233) becomes &#233;.
                    // Null or blank input was already returned untouched above.
                    if (c > '\u009f' && c < 'Ā')
                    {
                        stringBuilder.Append("&#").Append(((int)c).ToString(CultureInfo.InvariantCulture))
                            .Append(";");
                    }
                    else
                    {
                        stringBuilder.Append(c);
                    }
                    break;
                }
                break;
            }
        }
        return stringBuilder.ToString();
    }
    public static string NullSafeToString(this string text)
    {
        return text ?? string.Empty;
    }
    public static string ToTitleCase(this string text)
    {
        char[] array = text.ToCharArray();
        // Only lower-case letters after a plain space are capitalised, and nothing is lowered, so
        // "hello world" gives "Hello World".
        if (array.Length >= 1 && char.IsLower(array[0]))
        {
            array[0] = char.ToUpper(array[0]);
        }
        for (int i = 1; i < array.Length; i++)
        {
            if (array[i - 1] == ' ' && char.IsLower(array[i]))
            {
                array[i] = char.ToUpper(array[i]);
            }
        }
        return new string(array);
    }
    public static int CountFormatParameters(this string format)
    {
        // Matches an unescaped '{' followed by one digit while skipping escaped brace pairs, so
        // only indices 0–9 are seen.
        string pattern = "(?<!\\{)(?>\\{\\{)*\\{\\d(.*?)";
        MatchCollection source = Regex.Matches(format, pattern);
        int num = source.OfType<Match>().Select((Match match) => match.Value).Distinct().Count();
        // The result is the highest index plus one, not the number of placeholders: "{0} and {2}"
        // gives 3, and no match gives 0.
        int num2 = (num != 0) ? (source.OfType<Match>().Select((Match match) => match.Value).Distinct()
            .Select((string value) => int.Parse(value.Replace("{", string.Empty)))
            .Max() + 1) : 0;
        return num2;
    }
}
