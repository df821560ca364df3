// SKELETON
public class CrebEvent
{
}
