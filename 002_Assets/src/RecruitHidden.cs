/// <summary>The recruit-a-friend toast was hidden.</summary>
public class RecruitHidden : TUUIEvent
{
}
