// SKELETON
public class UUIEvent_TrackBotOnHUD
{
}
