/// <summary>
/// Wraps a regex pattern as a non-capturing group or as a positive or negative lookahead or
/// lookbehind. The pattern is inserted unescaped, so it must already be valid regex.
/// </summary>
public static class RegexHelper
{
    public static string NonCapturingGroup(string pattern)
    {
        return "(?:" + pattern + ")";
    }
    public static string AssertAhead(string pattern)
    {
        return "(?=" + pattern + ")";
    }
    public static string AssertBehind(string pattern)
    {
        return "(?<=" + pattern + ")";
    }
    public static string AssertAheadNot(string pattern)
    {
        return "(?!" + pattern + ")";
    }
    public static string AssertBehindNot(string pattern)
    {
        return "(?<!" + pattern + ")";
    }
}
