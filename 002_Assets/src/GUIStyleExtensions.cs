/// <summary>
/// WithColour copies the style with the GUIStyle copy constructor and then colours the copy,
/// leaving the original alone. SetColour changes the text colour of all eight state slots of the
/// style it is given in place.
/// </summary>
public static class GUIStyleExtensions
{
    public static UnityEngine.GUIStyle WithColour(this UnityEngine.GUIStyle style, UnityEngine.Color colour)
    {
        style = new UnityEngine.GUIStyle(style);
        style.SetColour(colour);
        return style;
    } // method WithColour

    public static void SetColour(this UnityEngine.GUIStyle style, UnityEngine.Color colour)
    {
        style.active.textColor = colour;
        style.focused.textColor = colour;
        style.hover.textColor = colour;
        style.normal.textColor = colour;
        style.onActive.textColor = colour;
        style.onFocused.textColor = colour;
        style.onHover.textColor = colour;
        style.onNormal.textColor = colour;
    } // method SetColour
} // class GUIStyleExtensions
