/*
 * Holds either email and password login data, with a parsed server address, or a single-sign-on
 * key and token. Each constructor fills only its own set, so the other fields keep their defaults
 * (null or 0).
 */
using System.Net;

public class LoginDetails
{
	public readonly IPEndPoint serverOverrideAddress;
	public readonly string email;
	public readonly string password;
	public readonly LoginMode loginType;
	public readonly string ssoKey;
	public readonly long ssoSingleUserToken;

	public LoginDetails(string serverAddress, string userEmail, string userPassword, LoginMode type)
	{
		serverOverrideAddress = ServerAddressParser.Parse(serverAddress, NetworkPorts.DEFAULT_GAME_PORT_RANGE_START);
		email = userEmail;
		password = userPassword;
		loginType = type;
	}

	public LoginDetails(string key, long token)
	{
		ssoKey = key;
		ssoSingleUserToken = token;
	}
}
