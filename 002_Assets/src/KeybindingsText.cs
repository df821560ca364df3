// SKELETON
public class KeybindingsText
{
}
