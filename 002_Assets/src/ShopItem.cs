using UnityEngine;

/// <summary>One entry of the shop: what it is, what it costs and whether it can be bought.</summary>
public class ShopItem
{
    public int uid;
    public int quantity;
    public int batchQuantity;
    public string name;
    public string description;
    public string icon;
    public int rmtc;
    public int discount;
    public bool isFree;
    public bool isAvailable;
    public Color colorA;
    public Color colorB;
}
