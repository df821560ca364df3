namespace WelreLia
{
    /// <summary>Uids of the skin items (section UidSections.Skin); none is named by the client.</summary>
    public enum Skin
    {
    }
}
