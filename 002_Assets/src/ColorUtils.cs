/// <summary>
/// Converts byte channels, given separately or as a Color32, into a Color by dividing each by 255,
/// so 255 becomes 1; alpha defaults to 255, fully opaque.
/// </summary>
public static class ColorUtils
{
    public static UnityEngine.Color Color01(byte r, byte g, byte b, byte a = 255)
    {
        return new UnityEngine.Color(r / 255f, g / 255f, b / 255f, a / 255f);
    } // method Color01

    public static UnityEngine.Color Color01(UnityEngine.Color32 colour)
    {
        return new UnityEngine.Color(colour.r / 255f, colour.g / 255f, colour.b / 255f, colour.a / 255f);
    } // method Color01
} // class ColorUtils
