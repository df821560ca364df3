// SKELETON
public class GUI_MsgNetworkTeamBalanceStatus
{
}
