// Stand-in for the NGUI toolkit: NGUIText, the text measurer labels set up (UILabel.UpdateNGUIText)
// before measuring. There are no fonts: every glyph is half the font size wide and a line is the
// font size high, so sizes are deterministic.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NGUIText
{
    internal static int fontSize = 16;
    internal static int rectWidth = 1000000;
    internal static int maxLines = 0;

    internal static float glyphWidth { get { return fontSize * 0.5f; } }

    /// <summary>The text without colour and style tags ([FFA200], [-], [b], [/b], [url=...]).</summary>
    public static string StripSymbols(string text)
    {
        if (string.IsNullOrEmpty(text)) return text ?? string.Empty;
        StringBuilder sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; )
        {
            int len = SymbolLength(text, i);
            if (len > 0) { i += len; continue; }
            sb.Append(text[i]);
            ++i;
        }
        return sb.ToString();
    }

    private static int SymbolLength(string text, int i)
    {
        if (text[i] != '[') return 0;
        int end = text.IndexOf(']', i);
        if (end < 0) return 0;
        string inner = text.Substring(i + 1, end - i - 1);
        if (inner == "-" || inner == "b" || inner == "/b" || inner == "i" || inner == "/i" || inner == "u" ||
            inner == "/u" || inner == "s" || inner == "/s" || inner == "sub" || inner == "/sub" || inner == "sup" ||
            inner == "/sup" || inner == "/url" || inner.StartsWith("url="))
            return end - i + 1;
        if ((inner.Length == 6 || inner.Length == 8) && IsHex(inner)) return end - i + 1;
        return 0;
    }

    private static bool IsHex(string s)
    {
        foreach (char c in s)
            if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))) return false;
        return true;
    }

    private static float LineWidth(string line)
    {
        int n = StripSymbols(line).Length;
        return n * glyphWidth;
    }

    /// <summary>Width of the widest line and height of all lines, with the current settings (the files call it
    /// both ways: NGUIText.CalculatePrintedSize(text) and text.CalculatePrintedSize()).</summary>
    public static Vector2 CalculatePrintedSize(this string text)
    {
        if (string.IsNullOrEmpty(text)) return Vector2.zero;
        string[] lines = text.Split('\n');
        float w = 0f;
        foreach (string line in lines) w = Mathf.Max(w, LineWidth(line));
        float h = lines.Length * fontSize;
        return new Vector2(w, h);
    }

    /// <summary>Breaks the text into lines no wider than rectWidth (at spaces where it can) and no more
    /// than maxLines of them (when set). Returns false if text had to be dropped.</summary>
    internal static bool WrapText(string text, out string finalText)
    {
        if (string.IsNullOrEmpty(text))
        {
            finalText = string.Empty;
            return true;
        }
        List<string> lines = new List<string>();
        foreach (string para in text.Split('\n'))
        {
            string current = string.Empty;
            foreach (string word in para.Split(' '))
            {
                string candidate = current.Length == 0 ? word : current + " " + word;
                if (LineWidth(candidate) <= rectWidth || current.Length == 0)
                {
                    current = candidate;
                    // A single word wider than the line is broken between characters.
                    while (LineWidth(current) > rectWidth && StripSymbols(current).Length > 1)
                    {
                        int cut = Mathf.Max(1, Mathf.FloorToInt(rectWidth / glyphWidth));
                        lines.Add(current.Substring(0, Mathf.Min(cut, current.Length)));
                        current = current.Substring(Mathf.Min(cut, current.Length));
                    }
                }
                else
                {
                    lines.Add(current);
                    current = word;
                }
            }
            lines.Add(current);
        }
        bool fits = true;
        if (maxLines > 0 && lines.Count > maxLines)
        {
            lines.RemoveRange(maxLines, lines.Count - maxLines);
            fits = false;
        }
        finalText = string.Join("\n", lines.ToArray());
        return fits;
    }
}
