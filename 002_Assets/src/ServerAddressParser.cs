using System.Globalization;
using System.Net;

/// <summary>Reads a server address written as "host" or "host:port".</summary>
public static class ServerAddressParser
{
	/// <summary>
	/// The end point of the address; a missing port is defaultPort. A host name is looked up and
	/// its first IPv4 address taken. An empty or unreadable address gives null.
	/// </summary>
	public static IPEndPoint Parse(string address, int defaultPort)
	{
		if (string.IsNullOrEmpty(address))
		{
			return null;
		}
		string host = address.Trim();
		int port = defaultPort;
		int colon = host.LastIndexOf(':');
		if (colon > 0 && host.IndexOf(':') == colon)
		{
			if (!int.TryParse(host.Substring(colon + 1), NumberStyles.None, CultureInfo.InvariantCulture, out port) || port > IPEndPoint.MaxPort)
			{
				return null;
			}
			host = host.Substring(0, colon);
		}
		IPAddress ip;
		if (!IPAddress.TryParse(host, out ip))
		{
			try
			{
				ip = null;
				foreach (IPAddress candidate in Dns.GetHostAddresses(host))
				{
					if (candidate.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
					{
						ip = candidate;
						break;
					}
				}
			}
			catch (System.Net.Sockets.SocketException)
			{
				ip = null;
			}
			if (ip == null)
			{
				return null;
			}
		}
		return new IPEndPoint(ip, port);
	}
}
