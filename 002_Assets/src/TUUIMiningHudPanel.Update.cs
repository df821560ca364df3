public partial class TUUIMiningHudPanel
{
    /// <summary>
    /// Empty; HUDs are created and destroyed only from probe events.
    /// </summary>
    private void Update()
    {
    }
}
