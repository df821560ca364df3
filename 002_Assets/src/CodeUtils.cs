public static class CodeUtils
{
    public static void Unused<T>(this T value)
    {
    } // method Unused
} // class CodeUtils
