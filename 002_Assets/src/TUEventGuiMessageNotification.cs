// SKELETON
public class TUEventGuiMessageNotification
{
}
