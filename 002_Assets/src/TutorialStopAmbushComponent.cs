/// <summary>
/// Action that holds a reference to the ambush component it targets.
/// </summary>
public class TutorialStopAmbushComponent : TutorialActionComponent
{
    public TutorialStartAmbushComponent ambushComponent;
}
