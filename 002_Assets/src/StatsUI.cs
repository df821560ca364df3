///
/// This script shows an overlay on the screen which describes the 
/// network statistics.
///
using System;
using UnityEngine;
using Exception = System.Exception;

/// <summary>
/// Shows an overlay on the screen which describes network statistics.
/// </summary>
class StatsUI : uLink.MonoBehaviour
{
	/// <summary>
	/// Location of the overlay on the screen
	/// </summary>
	public enum Position
	{
		/// <summary>
		/// Bottom left corner
		/// </summary>
		BottomLeft,

		/// <summary>
		/// Bottom right corner
		/// </summary>
		BottomRight,

		/// <summary>
		/// Top left corner
		/// </summary>
		TopLeft,

		/// <summary>
		/// Top right corner
		/// </summary>
		TopRight
	}

	/// <summary>
	/// The location of the overlay on the screen.
	/// </summary>
	public Position position = Position.TopRight;

	/// <summary>
	/// The key to toggle the overlay with
	/// </summary>
	public UnityEngine.KeyCode toggleKey = UnityEngine.KeyCode.KeypadDivide;

	/// <summary>
	/// Margin in x
	/// </summary>
	const float windowMarginX = 10;

	/// <summary>
	/// Margin in y
	/// </summary>
	const float windowMarginY = 10;

	/// <summary>
	/// Width of the GUI
	/// </summary>
	const float windowWidth = 600;

	/// <summary>
	/// Width of the first column
	/// </summary>
	const float columnWidth = 150;

	/// <summary>
	/// Whether the overlay is visible or not
	/// </summary>
	public bool isVisible;
	public UnityEngine.GUISkin guiSkin;
	public int guiDepth;
	NetworkStats stats;
	float lastStatsUpdate;
	int frames;
	/// <summary>
	/// Every public instance field of NetworkStats becomes one overlay row, so a new public field shows up
	/// automatically.
	/// </summary>
	readonly System.Reflection.FieldInfo[] fields = typeof(NetworkStats).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

	/// <summary>
	/// Update the statistics
	/// </summary>
	void Update()
	{
		if(toggleKey != UnityEngine.KeyCode.None && UnityEngine.Input.GetKeyDown(toggleKey))
		{
			isVisible = !isVisible;
		}

		// Snapshots are taken at most about every half second. FrameRate is frames counted since
		// the last snapshot over the elapsed time, e.g. 31 frames in 0.52 s gives 59.
		if(UnityEngine.Time.time - lastStatsUpdate > 0.5)
		{
			stats = new NetworkStats();
			stats.FrameRate = (int)(frames / (UnityEngine.Time.time - lastStatsUpdate));
			lastStatsUpdate = UnityEngine.Time.time;
			frames = 0;
		}

		frames++;
	}

	/// <summary>
	/// The time to wait for server stats.
	/// </summary>
	public float serverStatsUpdateFrequency = 1.0f;
	NetworkStats serverStats;
	float lastServerStatsUpdate;

	/// <summary>
	/// Requests the server statistics when they are due.
	/// </summary>
	void UpdateServerStats()
	{
		// A request is sent every GUI call until a reply updates the timestamp, so several
		// requests can go out while one is pending.
		if(UnityEngine.Time.time >= lastServerStatsUpdate + serverStatsUpdateFrequency && uLink.Network.status == uLink.NetworkStatus.Connected)
		{
			networkView.RPC("GetServerStats", uLink.RPCMode.Server);
		}
	}
	
	/// <summary>
	/// Receive server statistics
	/// </summary>
	/// <param name="serverStats"></param>
	[UnityEngine.RPC]
	void ReceiveServerStats(NetworkStats serverStats)
	{
		this.serverStats = serverStats;
		lastServerStatsUpdate = UnityEngine.Time.time;
	}

	/// <summary>
	/// Draw the GUI
	/// </summary>
	void OnGUI()
	{
		if(!isVisible)
			return;

		GUISkin oldSkin = GUI.skin;
		int oldDepth = GUI.depth;
		GUI.skin = guiSkin;
		GUI.depth = guiDepth;

		using(GUIExtensions.Area(new Rect(0, 0, Screen.width, Screen.height)))
		using(GUIExtensions.Horizontal()) {
			if(position == Position.TopLeft || position == Position.BottomLeft)
				GUILayout.Space(windowMarginX);
			else
				GUILayout.FlexibleSpace();

			using(GUIExtensions.Vertical()) {
				if(position == Position.TopLeft || position == Position.TopRight)
					GUILayout.Space(windowMarginY);
				else
					GUILayout.FlexibleSpace();

				using(GUIExtensions.Vertical(GUILayout.Width(windowWidth))) {
					using(GUIExtensions.Horizontal()) {
						// Called from OnGUI, so the request check runs once per GUI event while
						// the overlay is visible, not only once per frame.
						UpdateServerStats();
						if(serverStats != null)
							DrawServer();
						DrawLocal();
					}
				}

				if(position == Position.TopLeft || position == Position.TopRight)
					GUILayout.FlexibleSpace();
				else
					GUILayout.Space(windowMarginY);
			}

			if(position == Position.TopLeft || position == Position.BottomLeft)
				GUILayout.FlexibleSpace();
			else
				GUILayout.Space(windowMarginX);
		}

		// Skin and depth are restored so other GUI code drawing after this is not affected.
		GUI.skin = oldSkin;
		GUI.depth = oldDepth;
	}

	/// <summary>
	/// Draw the local statistics
	/// </summary>
	void DrawLocal()
	{
		using(GUIExtensions.Vertical(GUI.skin.box)) {
			GUILayout.Label(uLink.Network.isServer ? "Server:" : "Client:");
			
			foreach(System.Reflection.FieldInfo field in fields)
			{
				using(GUIExtensions.Horizontal()) {
					GUILayout.Label(field.Name + ": ", GUILayout.Width(columnWidth));
					// Before the first snapshot a fresh NetworkStats is built so the rows still have
					// values.
					GUILayout.Label(field.GetValue(stats ?? new NetworkStats()).ToString() + " " + UnitsAttribute.GetUnits(field));
				}
			}
		}
	}

	/// <summary>
	/// Draw the server stats
	/// </summary>
	void DrawServer()
	{
		using(GUIExtensions.Vertical(GUI.skin.box)) {
			GUILayout.Label("Server:");

			var fields = typeof(NetworkStats).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
			foreach(var field in fields) {
				using(GUIExtensions.Horizontal()) {
					GUILayout.Label(field.Name + ": ", GUILayout.Width(columnWidth));
					GUILayout.Label(field.GetValue(serverStats).ToString() + " " + UnitsAttribute.GetUnits(field));
				}
			}
		}
	}
}
