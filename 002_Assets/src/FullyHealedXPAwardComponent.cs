/*
 * Adds an objective id field, XPUid, to the XP award component.
 */
using talneria;

public class FullyHealedXPAwardComponent : XPAwardComponent
{
	[ObjectiveId]
	public int XPUid;
}
