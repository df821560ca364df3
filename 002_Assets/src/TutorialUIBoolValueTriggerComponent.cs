/// <summary>
/// Completes when the watched UI bool equals targetValue.
/// </summary>
public class TutorialUIBoolValueTriggerComponent : TutorialUIValueTriggerComponent<bool>
{
	public bool targetValue;

	override internal bool EvalValueSet(bool value)
	{
		return value == targetValue;
	}
}
