using UnityEngine;

/// <summary>
/// An item sold in the shop, shown by a ShopMenuItem.
/// </summary>
public class ShopItem : ScriptableObject
{
    public string id;
    public int price;
}
