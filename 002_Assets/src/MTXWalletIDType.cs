/// <summary>Which wallet a balance belongs to.</summary>
public enum MTXWalletIDType
{
    ACCOUNT,
    CHARACTER,
}
