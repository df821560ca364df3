/// <summary>The player went away from the keyboard.</summary>
public class TFAwayFromKeyboard : TUUIEvent
{
}
