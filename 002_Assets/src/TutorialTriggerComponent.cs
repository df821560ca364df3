/// <summary>
/// Abstract TutorialComponent base shared by the tutorial trigger types.
/// </summary>
public abstract class TutorialTriggerComponent : TutorialComponent
{
    
}
