/// <summary>
/// Treats every disconnect reason except InactivityKicked as an error condition.
/// </summary>
public static class DisconnectReasonExtensions
{
    public static bool IsErrorCondition(this DisconnectReason reason)
    {
        switch (reason)
        {
            case DisconnectReason.InactivityKicked:
                return false;
        }

        return true;
    }
}
