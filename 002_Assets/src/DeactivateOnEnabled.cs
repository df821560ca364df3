/// <summary>
/// Calling OnEnabled deactivates the inherited object list; its HealthAdjustInfo argument is not
/// used.
/// </summary>
public class DeactivateOnEnabled : DeactivateOn
{
    public void OnEnabled(HealthAdjustInfo obj)
    {
        Deactivate();
    }
}
