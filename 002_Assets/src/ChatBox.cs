// SKELETON
public class ChatBox
{
}
