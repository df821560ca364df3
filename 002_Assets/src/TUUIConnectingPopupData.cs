// SKELETON
public class TUUIConnectingPopupData
{
}
