/*
 * When the toggle turns on, dispatches an open-scene event for sceneName, placed under parent if
 * one is set and otherwise in layer. When it turns off and closeOnToggleUnselected is set,
 * dispatches a close-scene event for the same scene.
 */
using UnityEngine;

[RequireComponent(typeof(UIToggle))]
public class TUUIToggleOpenScene : MonoBehaviour {
	public TUUILayer layer;
	public Transform parent;
	public string sceneName;
	public bool closeOnToggleUnselected;
	public bool hiddenScene;
	private UIToggle toggle;

	private void Start () {
		toggle = GetComponent<UIToggle>();
		EventDelegate.Add(toggle.onChange, OnToggleClick);
	}

	private void OnToggleClick()
	{
		if (toggle.value)
		{
			EventDispatcher.instance.DispatchEvent(parent == null ? new TUUIRoot.TUUIEvent_OpenScene(sceneName, layer, hiddenScene) : new TUUIRoot.TUUIEvent_OpenScene(sceneName, parent, hiddenScene), true);
		}
		else
		{
			if (closeOnToggleUnselected)
			{
				EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(sceneName, false), true);
			}
		}
	}

}
