/// <summary>
/// The screens' way to the UI data store: Get() hands back the one TUUIDataStore the other screens
/// reach through TUUIDataStore.instance.
/// </summary>
public static class UIInterfaceManager
{
    public static TUUIDataStore Get()
    {
        return TUUIDataStore.instance;
    }
}
