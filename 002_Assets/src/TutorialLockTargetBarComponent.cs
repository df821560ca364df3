/*
 * Logs m_lock and passes it to the UI target no-hide setting, without marking the component
 * complete.
 */
using UnityEngine;

public class TutorialLockTargetBarComponent : TutorialActionComponent
{
	public bool m_lock = true;
	public override void DoActions(GameObject a, params object[] data)
	{
		print("SetUITargetNoHide " + m_lock);
		IGameUI.SetUITargetNoHide(m_lock);
	}
}
