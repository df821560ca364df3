// SKELETON
public class UIPromptBox
{
}
