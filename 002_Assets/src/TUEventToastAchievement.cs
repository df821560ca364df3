// SKELETON
public class TUEventToastAchievement
{
}
