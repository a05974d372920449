using UnityEngine;

/// <summary>
/// Drifts across the background at a random speed and starts again from its start once it has
/// crossed to the other side.
/// </summary>
public class BackgroundObject : MonoBehaviour
{
    private float startX;
    private float minSpeed;
    private float maxSpeed;
    private float speed;

    public void Spawn(float x, float minSpeed, float maxSpeed)
    {
        startX = x;
        this.minSpeed = minSpeed;
        this.maxSpeed = maxSpeed;
        speed = Random.Range(minSpeed, maxSpeed);
        gameObject.MoveLocalXTo(x);
    }

    void Update()
    {
        gameObject.MoveLocalXTo(transform.localPosition.x + speed * Time.deltaTime);
        if (Mathf.Abs(transform.localPosition.x) > Mathf.Abs(startX))
        {
            Spawn(startX, minSpeed, maxSpeed);
        }
    }
}
