// SKELETON
public class KellyButtonStatusChangeEvent_OFF
{
}
