/// <summary>One virtual item a store SKU hands out, and how many.</summary>
public class MTXVirtualItem
{
    public string itemId;
    public int quantity;
}
