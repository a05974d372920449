/*
 * Gives UI events a method that asks InterfaceController to run the coin shower.
 */
using UnityEngine;

public class PlayCoinShower : MonoBehaviour
{
    public void SpawnCoinShower()
    {
        InterfaceController.instance.CoinShower();
    }
}
