/// <summary>
/// Declares two TUUIEvent subclasses that carry no data and differ only by type.
/// </summary>
public class TUUIEvent_RepairBayRefresh : TUUIEvent
{
}

public class TUUIEvent_RecommendationRefresh : TUUIEvent
{
}
