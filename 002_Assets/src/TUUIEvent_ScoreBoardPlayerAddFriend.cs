// SKELETON
public class TUUIEvent_ScoreBoardPlayerAddFriend
{
}
