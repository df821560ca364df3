namespace WelreLia
{
    /// <summary>Uids of the shields, in section UidSections.Shield.</summary>
    public enum Shield
    {
        S1_Block = 3538944 + 1,
    }
}
