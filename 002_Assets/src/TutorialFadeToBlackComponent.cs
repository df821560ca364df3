/*
 * Shows UIDeploying on Popup0 and fades to black, then moves the scene to the Deploying layer and
 * marks the component complete. At least two FADE_DURATION waits pass between DoActions and
 * SetComplete, 5 seconds in all, plus any wait for the scene to open.
 */
using System.Collections;
using UnityEngine;

public class TutorialFadeToBlackComponent : TutorialActionComponent
{
	// Duration should be less than the length of UIDeploying
	const float FADE_DURATION = 2.5f;

	public override void DoActions(GameObject a, params object[] data)
	{
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIDeploying", true), true);

		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIDeploying", TUUILayer.Popup0, false), true);
		StartCoroutine(WaitForScene(a));
	}

	IEnumerator WaitForScene(GameObject player)
	{
		yield return new WaitForSeconds(FADE_DURATION);
		// Polls once a frame until the scene reports open, so the fade never starts before it.
		while(!TUUIRoot.instance.IsSceneOpened("UIDeploying", true))
		{
            yield return null;
		}
       	IGameUI.FadeToBlack(true, false, FADE_DURATION);

		// This delay gives the fade its full FADE_DURATION before the scene changes layer.
		StartCoroutine(TimedDelay(player));
	}

	IEnumerator TimedDelay(GameObject player)
	{
		yield return new WaitForSeconds(FADE_DURATION);
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIDeploying", TUUILayer.Deploying, false), true);
		SetComplete(player);
	}
}
