/*
 * Repeatedly eases the object's scale and z rotation toward new random targets. Each time the
 * timer completes, it picks fresh targets and a duration of 0.5 to 1 second.
 */
using UnityEngine;

public class OscilatePulsate : MonoBehaviour
{
    public Vector3 scaleFrom;
    public Vector3 scaleTo;
    public Vector3 rotateFrom;
    public Vector3 rotateTo;

    public float timer;
    public float duration;

    public float scaleSpeed;
    public float rotationSpeed;

    void Start ()
    {
        // Keeps the x and y rotation, since only z is animated.
        rotateTo = transform.eulerAngles;
    }
	
	void FixedUpdate ()
    {
        if (timer >= 1f || duration == 0f)
        {
            Reset();
        }

        // timer runs from 0 to 1 over duration seconds; an unset duration of 0 is reset above
        // first, so this never divides by zero.
        timer += Time.deltaTime / duration;

        transform.localScale = Vector3.Slerp(scaleFrom, scaleTo, timer);

        var eulers = rotateTo;
        eulers.z = Mathf.LerpAngle(rotateFrom.z, rotateTo.z, timer);
        transform.eulerAngles = eulers;
    }

    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is added or reset.
    /// </summary>
    private void Reset()
    {
        rotateFrom = transform.eulerAngles;
        scaleFrom = transform.localScale;
        duration = Random.Range(0.5f, 1f);
        timer = 0f;

        var rand = Random.Range(6, 15);
        // The integer range gives 6 to 14 for x and y, and the Vector2 converts with z set to 0.
        scaleTo = new Vector2(rand, rand);

        rotateTo.z += Random.Range(-45, 45);
    }
}
