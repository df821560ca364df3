// SKELETON
public class SummonCancelEvent
{
}
