/*
 * A shop item is marked active when its id equals the stored "Active Skin" string. It also holds
 * three tuning floats.
 */
using UnityEngine;

public class ShipSkin : ShopItem
{
    private const string ACTIVE_SKIN_KEY = "Active Skin";

    public float speed;
    public float steerSpeed;
    public float collisionRadius;

    public bool IsActiveSkin()
    {
        return PlayerPrefs.GetString(ACTIVE_SKIN_KEY) == id;
    }
}
