// SKELETON
public class SummonStartEvent
{
}
