/*
 * A warning bar that slides down from the top of the screen while shouldShow is set and slides
 * back when it is cleared. It starts with a fixed English message and switches once to the
 * localized message after gotText becomes true. It adds a proxy warning when a proxy environment
 * variable is detected.
 */
using UnityEngine;

public class DownloadFailureUi : MonoBehaviour
{
	private const string DownLoadErrorMessage = "Unable to download content - please check your Internet connection!";

	private const string ProxyErrorMessage = "WARNING: You have a http(s)_proxy environment variable set, this may affect your ability to play.";

	private const int TOTAL_HEIGHT = 80;

	private const float TRANSITION_SECONDS = 0.6f;

	private const int OFF_SCREEN_BORDER = 16;

	internal bool gotText;

	private bool textSet;

	internal bool shouldShow;

	private float transitionPos;

	private GUIStyle boxStyle;

	private string text;

	/// <summary>
	/// Maps transitionPos from 0 to 1 onto a height from 0 to 80. For example, 0.5 gives (240 − 80)
	/// × 0.25 = 40, and 1 gives 80, which equals TOTAL_HEIGHT.
	/// </summary>
	private float currentHeight => (240f - 160f * transitionPos) * transitionPos * transitionPos;

	private void Awake()
	{
		text = DownLoadErrorMessage;
		if (ProxyEnvironment.IsUnityProxySet())
		{
			text += "\nWARNING: You have a http(s)_proxy environment variable set, this may affect your ability to play.";
		}
	}

	private void Update()
	{
		if (shouldShow)
		{
			// A full slide takes 0.6 seconds, and the position is clamped at 1.
			transitionPos += Time.deltaTime * (1f / TRANSITION_SECONDS);
			if (transitionPos > 1f)
			{
				transitionPos = 1f;
			}
		}
		else
		{
			transitionPos -= Time.deltaTime * (1f / TRANSITION_SECONDS);
			if (transitionPos < 0f)
			{
				transitionPos = 0f;
				// Disabling stops Update and OnGUI once the bar is fully hidden. The loader
				// re-enables it on the next failure.
				base.enabled = false;
			}
		}
		// Runs only once, replacing the default message with the localized text.
		if (gotText && !textSet)
		{
			text = TextManager.Text(TextID.BundleDownloadFailureMessage);
			if (ProxyEnvironment.IsUnityProxySet())
			{
				text += "\nWARNING: You have a http(s)_proxy environment variable set, this may affect your ability to play.";
			}
			textSet = true;
		}
	}

	private void OnGUI()
	{
		// The top edge sits at currentHeight − 80, so at position 0 the bar is entirely above the
		// screen. It is widened by 16 px at the sides and top so its border lies off-screen.
		Rect area = new Rect(0f, currentHeight - TOTAL_HEIGHT, Screen.width, TOTAL_HEIGHT);
		area.xMin -= OFF_SCREEN_BORDER;
		area.xMax += OFF_SCREEN_BORDER;
		area.yMin -= OFF_SCREEN_BORDER;
		if (boxStyle == null)
		{
			boxStyle = new GUIStyle(GUI.skin.box);
			boxStyle.alignment = TextAnchor.MiddleCenter;
			boxStyle.wordWrap = true;
			boxStyle.fontStyle = FontStyle.Bold;
		}
		GUILayout.BeginArea(area);
		GUILayout.Box(text, boxStyle, GUILayout.ExpandHeight(true));
		GUILayout.EndArea();
	}
}
