/*
 * Draws a connection panel centred on the screen with immediate-mode GUI: a name field and Connect
 * button while idle, or a status box with Cancel while connecting, disconnecting, connected
 * without a player yet, or after a failed connect. The panel vanishes once connected with no error
 * and an object tagged findPlayerByTag exists. The name is read from PlayerPrefs in Awake and
 * written back in OnDisable. uLink_OnFailedToConnect records the error, which keeps the status box
 * up until Cancel clears it.
 */
using uLink;
using UnityEngine;

// Basic GUI for Debug

public class DebugNetGUI : uLink.MonoBehaviour
{
	public DebugNetClient client;
	/// <summary>
	/// QUICK_WIDTH and BUSY_WIDTH set the box width of the idle and busy panels.
	/// </summary>
	private const float QUICK_WIDTH = 220f;

    /// <summary>
    /// This tag is looked up on every OnGUI call to decide whether the panel should still show.
    /// </summary>
    public string findPlayerByTag = string.Empty;

	private string playerName;

    private uLink.NetworkConnectionError lastError;

    private const float BUSY_WIDTH = 220f;
		
	private void Awake()
	{
		// The "Guest" name with a number from 1 to 99 is used only when no name is saved.
		playerName = PlayerPrefs.GetString("playerName", "Guest" + UnityEngine.Random.Range(1, 100));
	}

	private void OnDisable()
	{
		PlayerPrefs.SetString("playerName", playerName);
	}

	private void OnGUI()
	{
        // The panel hides only when all three conditions hold.
        if (this.lastError == uLink.NetworkConnectionError.NoError
            && uLink.Network.status == uLink.NetworkStatus.Connected
            && GameObject.FindGameObjectWithTag(this.findPlayerByTag) != null)
		{
			return;
		}

        // Flexible space on every side of the box centres it both ways within the full-screen
        // area.
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();

        // The busy panel shows whenever an error is recorded or the status is anything but
        // Disconnected.
        if (this.lastError != uLink.NetworkConnectionError.NoError
            || uLink.Network.status != uLink.NetworkStatus.Disconnected)
        {
            GUILayout.BeginVertical("Box", GUILayout.Width(BUSY_WIDTH));
                this.BusyGUI();
            GUILayout.EndVertical();
        }
        else
        {
            GUILayout.BeginVertical("Box", GUILayout.Width(QUICK_WIDTH));
				this.QuickGUI();
			GUILayout.EndVertical();
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

		GUILayout.EndArea();
	}
	private void BusyGUI()
	{
		GUILayout.BeginVertical();
        GUILayout.Space(5f);
        GUILayout.EndVertical();

		GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (this.lastError != uLink.NetworkConnectionError.NoError)
        {
            GUILayout.Label("Error: " + this.lastError);
        }
        else if (uLink.Network.status == uLink.NetworkStatus.Connected)
        {
            // Connected but still drawing means the tagged player object has not been found yet.
            GUILayout.Label("Instantiating...");
        }
        else if (uLink.Network.status == uLink.NetworkStatus.Connecting)
        {
            // The connecting label only shows when no error is recorded, because the error label
            // takes priority.
            GUILayout.Label("Connecting to " + uLink.NetworkPlayer.server.endpoint);
        }
        else if (uLink.Network.status == uLink.NetworkStatus.Disconnecting)
        {
            GUILayout.Label("Disconnecting");
        }
        GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

        if (uLink.Network.status == uLink.NetworkStatus.Connecting
            || this.lastError != uLink.NetworkConnectionError.NoError)
        {
            GUILayout.BeginVertical();
            GUILayout.Space(5f);
            GUILayout.EndVertical();

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Cancel", GUILayout.Width(80f), GUILayout.Height(25f)))
            {
                uLink.Network.DisconnectImmediate();
                // Clearing the recorded error lets OnGUI return to the name entry once the status
                // reads Disconnected.
                lastError = 0;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }

        GUILayout.BeginVertical();
        GUILayout.Space(5f);
        GUILayout.EndVertical();
	}
	private void QuickGUI()
	{

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Please enter your name:"); 
		GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.BeginVertical();
        GUILayout.Space(5f);
        GUILayout.EndVertical();

        GUILayout.BeginHorizontal();
        GUILayout.Space(10f);
        playerName = GUILayout.TextField(playerName, GUILayout.MinWidth(80f));
        GUILayout.Space(10f);
        GUILayout.EndHorizontal();

        GUILayout.BeginVertical();
        GUILayout.Space(5f);
        GUILayout.EndVertical();

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("Connect", GUILayout.Width(80f), GUILayout.Height(25f)))
		{
			// Connects to the fixed host localhost on port 7101 with the typed name, through the
			// assigned DebugNetClient.
			client.Connect("localhost", 7101, playerName);
		}
        GUILayout.FlexibleSpace();
		GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.BeginVertical();
        GUILayout.Space(2.0f);
        GUILayout.EndVertical();
    }
	/// <summary>
	/// uLink calls this by name on a failed connect; the stored error drives BusyGUI.
	/// </summary>
	private void uLink_OnFailedToConnect(uLink.NetworkConnectionError error)
    {
        lastError = error;
	}
}
