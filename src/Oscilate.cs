/*
 * Swings the anchor back and forth about the z axis between +angle and -angle, following a cosine
 * wave.
 */
using UnityEngine;

public class Oscilate : MonoBehaviour
{
    public Transform anchor;
    public float angle = 15f;
    public float speed = 10f;

    bool isRight;
    Quaternion qStart;
    Quaternion qEnd;
    float startTime;

    void Start()
    {
        qStart = Quaternion.AngleAxis(angle, Vector3.forward);
        qEnd = Quaternion.AngleAxis(-angle, Vector3.forward);
        // A random phase keeps instances from swinging in step.
        startTime = Random.Range(0, 100);
    }

    void FixedUpdate()
    {
        startTime += Time.deltaTime;
        anchor.transform.rotation = Quaternion.Lerp(qStart, qEnd, (Mathf.Sin(startTime * speed + (Mathf.PI / 2)) + 1) / 2);
    }
}
