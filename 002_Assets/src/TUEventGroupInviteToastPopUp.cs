// SKELETON
public class TUEventGroupInviteToastPopUp
{
}
