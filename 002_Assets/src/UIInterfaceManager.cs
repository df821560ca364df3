// SKELETON
public class UIInterfaceManager
{
}
