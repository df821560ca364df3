/// <summary>
/// Action-permission key for leaving the matchmaking queue: the client asks
/// <c>CheckActionAllowed&lt;Csu&gt;()</c> before it sends the abort. It names no blocking reason
/// of its own, so the check only fails when the permission list holds a block for it.
/// </summary>
public enum Csu
{
}
