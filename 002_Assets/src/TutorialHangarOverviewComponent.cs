using UnityEngine;

public class TutorialHangarOverviewComponent : TutorialActionComponent
{
	public enum Show
	{
		Show,
		Hide
	}

	public Show show;

	/// <summary>
	/// Toggles the overview and completes at once, without waiting for anything.
	/// </summary>
	public override void DoActions(GameObject a, params object[] data)
	{
		if (show == Show.Show)
		{
			IGameUI.ShowUIOverview(true);
		}
		else
		{
			IGameUI.ShowUIOverview(false);
		}

		// Send a message that the component is complete
		SetComplete(a);
	}
}
