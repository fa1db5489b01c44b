/*
 * Holds two plain data classes filled through their constructors. ShopItem describes a shop
 * product with a price string, coin and cash costs and a quantity. AchieveItem describes an
 * achievement with start and end ids, gem and coin counts, a maximum count, a type and an id.
 */
using UnityEngine;

public class ShopItem
{
    /// <summary>
    /// These fields start as empty strings, but the constructor overwrites each one with its
    /// argument, which may be null.
    /// </summary>
    public string productID = string.Empty;
    public string productName = string.Empty;
    public ItemType itemType;
    public string price = string.Empty;
    public int needCoin;
    public int needCash;
    public int quantity;

    public ShopItem(string productID, string productName, ItemType itemType, string price, int needCoin, int needCash, int quantity)
    {
        this.productID = productID;
        this.productName = productName;
        this.itemType = itemType;
        this.price = price;
        this.needCoin = needCoin;
        this.needCash = needCash;
        this.quantity = quantity;
    }
}


public class AchieveItem
{
    public string title;
    public string subDesc;
    public int startId;
    public int endId;
    public int gemCount;
    public int coinCount;
    public int maxCount;
    public AchieveType type;
    public string achieveId;

    public AchieveItem(string title, string subDesc, int startId, int endId, int gemCount, int coinCount, int maxCount, AchieveType type, string achieveId)
    {
        this.title = title;
        this.subDesc = subDesc;
        this.startId = startId;
        this.endId = endId;
        this.gemCount = gemCount;
        this.coinCount = coinCount;
        this.maxCount = maxCount;
        this.type = type;
        this.achieveId = achieveId;
    }
}
