// SKELETON
public class UISetTimerActiveEvent
{
}
