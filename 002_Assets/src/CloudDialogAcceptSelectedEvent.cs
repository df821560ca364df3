// SKELETON
public class CloudDialogAcceptSelectedEvent
{
}
