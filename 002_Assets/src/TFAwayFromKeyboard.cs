// SKELETON
public class TFAwayFromKeyboard
{
}
