namespace WelreLia
{
    /// <summary>Uids of the collectible items (section UidSections.Collectible); none is named by the client.</summary>
    public enum Collectible
    {
    }
}
