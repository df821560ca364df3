// SKELETON
public class TUUIChat
{
}
