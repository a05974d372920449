/*
 * Extension methods that set a single position axis, or the Y euler angle, of a GameObject while
 * keeping its other components. Methods without Local work in world space. The Local variants
 * write localPosition, relative to the parent. Overloads taking another GameObject copy that
 * object's world coordinate.
 */
using UnityEngine;

public static class MonoBehaviourExtension
{

    /// <summary>
    /// eulerAngles is written back as a whole, because changing the returned Vector3 copy alone
    /// would not rotate the object.
    /// </summary>
    public static void RotateYTo(this GameObject gameObject, float newY)
    {
        var euler = gameObject.transform.eulerAngles;
        euler.y = newY;
        gameObject.transform.eulerAngles = euler;
    }

    public static void MoveXTo(this GameObject gameObject, float newX)
    {
        gameObject.transform.position = new Vector3(newX, gameObject.transform.position.y, gameObject.transform.position.z);
    }

    public static void MoveLocalXTo(this GameObject gameObject, float newX)
    {
        gameObject.transform.localPosition = new Vector3(newX, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
    }

    public static void MoveXTo(this GameObject gameObject, GameObject other)
    {
        gameObject.MoveXTo(other.transform.position.x);

    }

    /// <summary>
    /// Lerp clamps speed to 0..1 and moves that fraction of the remaining gap: x 0 toward 10 at 0.1
    /// gives 1. Repeated calls close in without overshooting.
    /// </summary>
    public static void SmoothMoveXTo(this GameObject gameObject, GameObject other, float speed)
    {
        var newX = Mathf.Lerp(gameObject.transform.position.x, other.transform.position.x, speed);
        gameObject.MoveXTo(newX);
    }

    public static void MoveYTo(this GameObject gameObject, float newY)
    {
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, newY, gameObject.transform.position.z);
    }

    public static void MoveYTo(this GameObject gameObject, GameObject other)
    {
        gameObject.MoveYTo(other.transform.position.y);

    }
    public static void MoveLocalYTo(this GameObject gameObject, float newY)
    {
        gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, newY, gameObject.transform.localPosition.z);
    }

    public static void MoveZTo(this GameObject gameObject, float newZ)
    {
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, newZ);
    }

    public static void MoveZTo(this GameObject gameObject, GameObject other)
    {
        gameObject.MoveZTo(other.transform.position.z);

    }
}
