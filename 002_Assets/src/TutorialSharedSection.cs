/// <summary>
/// Section selector that carries a reference to a TutorialSharedArea.
/// </summary>
public class TutorialSharedSection : TutorialSectionSelector
{
    public TutorialSharedArea sharedArea;
}
