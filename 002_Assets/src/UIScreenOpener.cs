// SKELETON
public class UIScreenOpener
{
}
