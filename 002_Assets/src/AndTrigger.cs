/*
 * Logic gate which returns true when all triggers match, false otherwise
*/
public class AndTrigger : LogicTrigger
{
	public override void ProcessLogic ()
	{
		// TrueForAll returns true for an empty list, so a gate with no triggers always sets the
		// true value.
		if (triggers.TrueForAll(a => a.MatchesValue()))
		{
			SetTrue(true);
		}
		else
		{
			SetTrue(false);
		}
	}
}
