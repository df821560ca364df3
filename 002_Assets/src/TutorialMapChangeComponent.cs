/*
 * Prepares a change to the destination game mode. Start waits for the current mode's loading
 * screen to close, then opens the destination's loading screen on the Loading layer. DoActions
 * later shows that screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Logging;

public class TutorialMapChangeComponent : TutorialActionComponent
{
	public WelreLia.GameModeId destination;

	string m_loadingScreen;

	public override void Start()
	{
		base.Start();

		StartCoroutine(Coroutine_WaitForLoadingScreenToClose());
	}

	IEnumerator Coroutine_WaitForLoadingScreenToClose()
	{
		IGameMode currentGameMode = GameModeManager.Get().GameMode;

		// Polls each frame; the target screen is opened only after the current one has closed.
		while (TUUIRoot.instance.IsSceneOpened(currentGameMode.CustomLoadingScreen, true))
		{
			yield return null;
		}

		IGameMode targetGameMode = GameModeProvider.instance.GetGameMode(destination);
		// Stored so DoActions can show the same screen by name.
		m_loadingScreen = targetGameMode.CustomLoadingScreen;

		// Open up the loading scene
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene(m_loadingScreen, TUUILayer.Loading, true), true);
	}

	public override void DoActions(GameObject a, params object[] data)
	{
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_ShowScene(m_loadingScreen), true);
	}

	void OnDisable()
	{
		// Cancel Coroutine if we are disabled
		StopAllCoroutines();
	}
}
