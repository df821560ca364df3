/*
 * Carries two faction factors and three generation flags as one serializable value, with a
 * field-by-field copy and a readable summary.
 */
using System;
[Serializable]
public class GameModePreloadData
{
	public float factorFaction1;

	public float factorFaction2;

	public bool groupEntries;

	public bool generateAlways;

	public bool generateNearlyEnded;

	public void CopyFrom(GameModePreloadData other)
	{
		this.factorFaction1 = other.factorFaction1;
		this.factorFaction2 = other.factorFaction2;
		this.groupEntries = other.groupEntries;
		this.generateAlways = other.generateAlways;
		this.generateNearlyEnded = other.generateNearlyEnded;
	}

	public override string ToString()
	{
		// Unset flags become empty strings, but their spaces stay in the output.
		return string.Format("factors[{0}, {1}] {2} generate: {3} {4} ", new object[]
		{
			this.factorFaction1,
			this.factorFaction2,
			(!this.groupEntries) ? string.Empty : "group",
			(!this.generateAlways) ? string.Empty : "always",
			(!this.generateNearlyEnded) ? string.Empty : "nearlyEnded"
		});
	}
}
