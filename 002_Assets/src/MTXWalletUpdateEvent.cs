// SKELETON
public class MTXWalletUpdateEvent
{
}
