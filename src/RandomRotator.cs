/*
 * Gives the object a random local rotation at start, choosing each axis separately between minRot
 * and maxRot.
 */
using UnityEngine;

public class RandomRotator : MonoBehaviour
{
    [Tooltip("The minimum rotation value to use for this object")]
    public Vector3 minRot = Vector3.one;

    [Tooltip("The maximum rotation value to use for this object")]
    public Vector3 maxRot = Vector3.one;

	private void Start ()
	{
        // For example, min 0, max 90 and a random value of 0.5 give 45 degrees.
        transform.localEulerAngles = new Vector3(
            Mathf.Lerp(minRot.x, maxRot.x, Random.value),
            Mathf.Lerp(minRot.y, maxRot.y, Random.value),
            Mathf.Lerp(minRot.z, maxRot.z, Random.value));
	}
}
