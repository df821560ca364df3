// SKELETON
public class UIFlow
{
}
