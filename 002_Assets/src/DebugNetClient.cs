/*
 * Awake puts uLink into authoritative-server mode with stopwatch timing. Connect starts a
 * connection and, if it fails at once, sends uLink_OnFailedToConnect with the error to this
 * object.
 */
using uLink;

public class DebugNetClient : uLink.MonoBehaviour
{
	#region MonoBehaviour

	private void Awake()
	{
		Network.isAuthoritativeServer = true;
		Network.config.timeMeasurementFunction = NetworkTimeMeasurementFunction.Stopwatch;
	}
	#endregion
	
	public void Connect(string host, int port, string playerID) {
		NetworkConnectionError err = Network.Connect(host, port, string.Empty, playerID);

		if (err != NetworkConnectionError.NoError) {
      SendMessage("uLink_OnFailedToConnect", err);
      return;
    }
  }
}
