public partial class TUUILocatorHUDInstance
{
    /// <summary>
    /// Must be called before Start, because Initialise returns early while no component is set.
    /// </summary>
    public void SetLocatorHUDComponent(LocatorHUDComponent component)
    {
        this.locatorHUDComponent = component;
    }

    public LocatorHUDComponent GetLocatorHUDComponent()
    {
        return this.locatorHUDComponent;
    }

    private void Start()
    {
        this.Initialise();
    }
}
