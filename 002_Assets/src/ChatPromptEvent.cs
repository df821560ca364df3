// SKELETON
public class ChatPromptEvent
{
}
