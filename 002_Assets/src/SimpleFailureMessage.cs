/*
 * Draws one centred, bold error text with Unity's immediate GUI. Awake takes the loader's failure
 * message when it is non-blank, and the first OnGUI builds the style and content, adding a proxy
 * note when an http(s)_proxy variable is set.
 */
using UnityEngine;

public class SimpleFailureMessage : MonoBehaviour
{
	private const string DefaultMessage = "There was an unexpected error loading Transformers Universe, please try restarting the game. Contact support if the issue persists.";
	private const string ProxyMessage = "Note: You have a http(s)_proxy environment variable set, this may affect your ability to play Transformers Universe.";
	
	private string CurrentMessage = DefaultMessage;

	private GUIStyle labelStyle;
	private GUIContent content;


	private const float width = 725.0f;
	void Awake()
	{
		if (ClientLoader.Instance != null && !StringExtensions.IsNullOrWhiteSpace(ClientLoader.Instance.LoadFailureMessage))
		{
			CurrentMessage = ClientLoader.Instance.LoadFailureMessage;
		}
	}

	void OnGUI ()
	{
		// Built on the first OnGUI because GUI.skin is only usable inside OnGUI; the content,
		// including the proxy note, is fixed from then on.
		if (labelStyle == null)
		{
			labelStyle = new GUIStyle(GUI.skin.label);
			labelStyle.alignment = TextAnchor.MiddleCenter;
			labelStyle.fontStyle = FontStyle.Bold;
			labelStyle.fontSize = 24;

			content = ProxyEnvironment.IsUnityProxySet() ? new GUIContent(CurrentMessage + "\n\n" + ProxyMessage) : new GUIContent(CurrentMessage);
		}

		float height = labelStyle.CalcHeight(content, width);

		// Centred on both axes, e.g. a 1920-wide screen gives x = (1920 - 725) / 2 = 597.5.
		GUI.Label(new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height), content, labelStyle);
	}
}
