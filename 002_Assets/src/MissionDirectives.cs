// SKELETON
public class MissionDirectives
{
}
