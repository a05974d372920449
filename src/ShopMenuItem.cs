using UnityEngine;
using UnityEngine.UI;

public class ShopMenuItem : MonoBehaviour
{
    public ShopItem item;
    public Text statusText;

    protected virtual void Awake()
    {
    }

    /// <summary>
    /// Writes the item's status, its price, into statusText.
    /// </summary>
    public virtual void UpdateStatus()
    {
        statusText.text = item.price.ToString();
    }
}
