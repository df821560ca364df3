// SKELETON
public class PlayerBotChangedEventArg
{
}
