// SKELETON
public class UIResultScreen
{
}
