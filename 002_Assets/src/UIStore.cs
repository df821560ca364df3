// SKELETON
public class UIStore
{
}
