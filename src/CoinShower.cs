/*
 * Runs a pooled coin-shower effect inside a UI rect. Awake creates bufferSize hidden coin copies
 * as children. Spawn scatters and activates all of them with a random fall speed and spin, plays
 * ten coin sounds, and hides the coins again ten seconds later. Awake must run before Spawn, since
 * Spawn reads every buffer slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Utility;

public class CoinShower : MonoBehaviour
{
    public GameObject coinsPrefab;
    public GameObject[] coinsBuffer;
    public int bufferSize;
    private RectTransform rectTransform;
    private float minBorder;
    private float maxBorder;
    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        // Borders are centred on zero so coins span the rect's width; a width of 800 gives x from
        // -400 to 400.
        minBorder = -rectTransform.sizeDelta.x / 2f;
        maxBorder = rectTransform.sizeDelta.x / 2f;
        coinsBuffer = new GameObject[bufferSize];
        for(int i = 0; i < bufferSize; i++)
        {
            coinsBuffer[i] = Instantiate(coinsPrefab);
            coinsBuffer[i].transform.SetParent(transform);
            coinsBuffer[i].SetActive(false);
            // Scale is reset after reparenting, because SetParent keeps world scale and would
            // otherwise change each coin's local scale.
            coinsBuffer[i].transform.localScale = Vector3.one;
        }
    }

    public void Spawn()
    {
        // Cancels a pending hide from an earlier shower so the ten-second timer starts over; the
        // string form matches the string-started coroutine below.
        StopCoroutine("DisableCoinsCR");
        for(int i = 0; i < bufferSize; i++)
        {
            RectTransform posToSpawn = coinsBuffer[i].GetComponent<RectTransform>();
            posToSpawn.anchoredPosition3D = new Vector3(Random.Range(minBorder, maxBorder), Random.Range(1500f, 0f), 0);
            coinsBuffer[i].SetActive(true);
            AutoMoveAndRotate auto = coinsBuffer[i].GetComponent<AutoMoveAndRotate>();

            // The integer Range excludes its maximum, so fall speed is -10 to -6 units per second
            // and spin is -180 to 179 degrees.
            auto.moveUnitsPerSecond.value.y = Random.Range(-10, -5);
            auto.rotateDegreesPerSecond.value.z = Random.Range(-180, 180);
        }

        StartCoroutine(PlayCoinsSounds());
        StartCoroutine("DisableCoinsCR");
    }

    IEnumerator PlayCoinsSounds()
    {
        for(int i = 0; i < 10; i++)
        {
            SoundManager.PlaySFX("coin");
            yield return new WaitForSeconds(0.1f);
        }
    }

    IEnumerator DisableCoinsCR()
    {
        // Only deactivates the coins; they stay in the buffer for the next Spawn.
        yield return new WaitForSeconds(10);
        for(int i = 0; i < bufferSize; i++)
        {
            coinsBuffer[i].SetActive(false);
        }
    }
}
