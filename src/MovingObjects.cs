/*
 * Fills a fixed-size pool on wake with instances of randomly chosen prefabs, parents and scales
 * them under this object, then has every pooled object spawn within the speed range.
 */
using UnityEngine;

public class MovingObjects : MonoBehaviour {

	public GameObject[] prefabs;
	public GameObject[] objectsBuffer;
	public int bufferSize;
	public Vector2 scale;
	public float minSpeed;
	public float maxSpeed;
	RectTransform rectTransform;
	// Use this for initialization

	void Awake () {
		objectsBuffer = new GameObject[bufferSize];
		for (int i = 0; i < bufferSize; i++) {
			int variant = Random.Range(0, prefabs.Length);
			objectsBuffer[i] = Instantiate(prefabs[variant]);
			objectsBuffer[i].transform.SetParent(transform);
            objectsBuffer[i].transform.localScale = scale;
		}
		Spawn();
	}
	
	/// <summary>
	/// Respawns the whole pool in place, so it relies on Awake having filled objectsBuffer with
	/// objects that carry a BackgroundObject.
	/// </summary>
	public void Spawn(){
		for (int i = 0; i < bufferSize; i++) {
			objectsBuffer[i].GetComponent<BackgroundObject>().Spawn(-6, minSpeed, maxSpeed);
		}
	}
}
