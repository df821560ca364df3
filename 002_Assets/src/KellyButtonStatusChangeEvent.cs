// SKELETON
public class KellyButtonStatusChangeEvent
{
}
