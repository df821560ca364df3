global using KickUtility = NetworkKick;
global using Kick = NetworkKick;
public class NetworkKick
{
    /// <summary>
    /// Types of kicks.
    /// </summary>
	public enum KickType
	{
		/// <summary>
		/// Kick reasons. Their order fixes their numeric values, so add new ones only at the end.
		/// </summary>
		KICK_TO_HANGAR,
		LOGOUT,
		SERVER_SHUTDOWN,
	}
}
