// SKELETON
public class UIConfirmationBox
{
}
