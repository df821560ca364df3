/// <summary>
/// An action that holds a target sequence item and has no behaviour of its own.
/// </summary>
public class TutorialResetItemComponent : TutorialActionComponent
{
	public TutorialSequenceItem target;
}
