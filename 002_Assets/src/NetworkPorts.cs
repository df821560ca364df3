/// <summary>
/// Default network settings: lobby port 7000, a game port range of 7001 to 7100, and a loopback
/// uZone host on port 12345.
/// </summary>
public static class NetworkPorts {
	public static readonly int DEFAULT_LOBBY_PORT = 7000;

	public static readonly int DEFAULT_GAME_PORT_RANGE_START = 7001;

	public static readonly int DEFAULT_GAME_PORT_RANGE_END = 7100;

	public static readonly string DEFAULT_UZONE_HOST = "127.0.0.1";

	public static readonly int DEFAULT_UZONE_PORT = 12345;
}
