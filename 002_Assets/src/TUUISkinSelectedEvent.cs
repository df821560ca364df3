// SKELETON
public class TUUISkinSelectedEvent
{
}
