global using CodeUtils = Cvf;
public static class Cvf
{
    public static void Unused<T>(this T value)
    {
    } // method Unused
} // class Cvf
