// SKELETON
public class ChatAccess
{
}
