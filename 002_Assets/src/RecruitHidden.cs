// SKELETON
public class RecruitHidden
{
}
