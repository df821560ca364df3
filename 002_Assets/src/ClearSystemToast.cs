/// <summary>Takes down the system toast on screen (after the player answered it).</summary>
public class ClearSystemToast : TUUIEvent
{
}
