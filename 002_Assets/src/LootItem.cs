/*
 * Describes one piece of loot by type, amount, display scale, model id and item id, and lets
 * uLink's bit stream send it. RegisterBitstream must run before any LootItem goes over the
 * network. It hooks uLinkWrite and uLinkRead in as that type's codec.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public sealed class LootItem
{
    public enum ItemType
    {
        Energon,
        Item,
        RedEnergon
    }

    [SerializeField]
    public ItemType itemType;

    [SerializeField]
    public int amount;

    [SerializeField]
    public float modelScale = 1f;

    [SerializeField, talneria.ObjectiveId]
    public int modelUid;

    [SerializeField, talneria.ObjectiveId]
    public int itemUid;

    private static bool codecIsSetup;

    /// <summary>
    /// Equal when type, amount, model id and item id match; modelScale is not compared.
    /// </summary>
    public bool Match(LootItem a)
    {
        return a.itemType == this.itemType && a.amount == this.amount && a.modelUid == this.modelUid && a.itemUid == this.itemUid;
    }

    public LootItem Clone()
    {
        return (LootItem)base.MemberwiseClone();
    }

    public static void RegisterBitstream()
    {
        if (!codecIsSetup)
        {
            // The static flag turns repeat calls into no-ops, so the codec is registered only
            // once.
            uLink.BitStreamCodec.AddAndMakeArray<LootItem>(new uLink.BitStreamCodec.Deserializer(uLinkRead), new uLink.BitStreamCodec.Serializer(uLinkWrite));
            codecIsSetup = true;
        }
    }

    static public void uLinkWrite(uLink.BitStream stream, object obj, params object[] codecOptions)
    {
        LootItem value = (LootItem)obj;

        // Field order must match uLinkRead. modelScale is not sent, so received items keep its
        // default of 1.
        stream.Write<int>(value.amount);
        stream.Write<int>((int)value.itemType);
        stream.Write<int>(value.modelUid);
        stream.Write<int>(value.itemUid);
    }

    static public object uLinkRead(uLink.BitStream stream, params object[] codecOptions)
    {
        return new LootItem
        {
            amount = stream.Read<int>(),
            itemType = (ItemType)stream.Read<int>(),
            modelUid = stream.Read<int>(),
            itemUid = stream.Read<int>()
        };
    }
}
