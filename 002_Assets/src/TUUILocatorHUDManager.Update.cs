public partial class TUUILocatorHUDManager
{
    /// <summary>
    /// Empty; each marker updates itself in its own LateUpdate.
    /// </summary>
    private void Update()
    {
    }
}
