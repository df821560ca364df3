/// <summary>A wallet's balance changed.</summary>
public class MTXWalletUpdateEvent : Cueb
{
    public MTXWalletIDType idType;
}
