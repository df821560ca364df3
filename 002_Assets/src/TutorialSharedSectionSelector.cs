/// <summary>
/// A TutorialSectionSelector subtype that adds no members of its own.
/// </summary>
public class TutorialSharedSectionSelector : TutorialSectionSelector
{
    
}
