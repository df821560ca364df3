// SKELETON
public class LCTutorialUI
{
}
