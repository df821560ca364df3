// SKELETON
public class ScorebarEnergonUntoggleEvent
{
}
