/*
 * Action that shows the localized m_objectiveText as the tutorial objective, then completes.
 */
using UnityEngine;

public class TutorialSetObjectiveComponent : TutorialActionComponent {
	public TextID m_objectiveText;
	
	public override void DoActions(GameObject a, params object[] data)
	{
		UITutorialObjective.Instance.SetObjective(LocalizedString.New(m_objectiveText).GetLocalizedText());
		SetComplete(a);
	}
}
