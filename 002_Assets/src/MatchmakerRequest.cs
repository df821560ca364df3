// SKELETON
public class MatchmakerRequest
{
}
