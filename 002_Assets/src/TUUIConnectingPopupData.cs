/// <summary>Asks for the connecting pop-up while a quick-match request is sent; the type alone is the signal.</summary>
public class TUUIConnectingPopupData : TUUIEvent
{
}
