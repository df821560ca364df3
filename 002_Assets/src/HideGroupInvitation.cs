// SKELETON
public class HideGroupInvitation
{
}
