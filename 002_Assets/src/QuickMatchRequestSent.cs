/// <summary>A quick-match request went to the server.</summary>
public class QuickMatchRequestSent : TUUIEvent
{
}
