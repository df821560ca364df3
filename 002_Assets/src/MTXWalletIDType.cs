// SKELETON
public enum MTXWalletIDType
{
}
