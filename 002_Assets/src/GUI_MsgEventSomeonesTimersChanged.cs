// SKELETON
public class GUI_MsgEventSomeonesTimersChanged
{
}
