/// <summary>
/// Context trigger whose empty Start override keeps the base Start from running.
/// </summary>
public class ObjectiveDepositPointTrigger : ContextTrigger
{
    public override void Start()
    {
    }
}
