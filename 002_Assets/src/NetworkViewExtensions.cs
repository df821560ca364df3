using uLink;

public static class NetworkViewExtensions
{
    // send a VRPC, which is a versioned and validated rpc
    public static void VRPC(this NetworkView networkView, string RPCName, int RPCVersion, RPCMode RPCMode, params object[] args)
    {
        // Log an error for anything that is not a value type, a string, or an array of those
        foreach (object arg in args)
        {
            // Each argument must be non-null, because GetType on a null element throws before
            // anything is sent. Unsupported types are only logged, and the call is still sent.
            if (!arg.GetType().IsValueType && arg.GetType() != typeof(string))
            {
                if (!arg.GetType().IsArray || (!arg.GetType().GetElementType().IsValueType && arg.GetType().GetElementType() != typeof(string)))
                {
                    Logging.Logger.ErrorConcat(GameLog.GAME, "Invalid argument type passed to Versioned RPC : ", RPCName, " Argument Type: ", arg.GetType(), " Args must be value types, strings, or arrays of value types.");
                }
            }
        }
        // Send it off
        networkView.RPC(RPCName, RPCMode, args);
        return;
    }

    // The client's VRPC to the server, at version 0 (what the other callers send).
    public static void VRPC(this NetworkView networkView, string RPCName, params object[] args)
    {
        // Always targets the server with version 0.
        VRPC(networkView, RPCName, 0, RPCMode.Server, args);
    }
}
