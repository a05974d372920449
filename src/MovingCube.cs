/*
 * Moves this body back and forth between two points, easing toward its current target each physics
 * step and swapping targets once within one unit of it.
 */
using UnityEngine;

public class MovingCube : MonoBehaviour {

	public Transform startPoint;
	public Transform endPoint;
	Transform destination;
	Rigidbody rigidbody;
	public float speed = 5;

	void Awake () {
		destination = endPoint;
		transform.position = startPoint.position;
		rigidbody = GetComponent<Rigidbody>();
	}
	
	void FixedUpdate () {
		// Each step covers the fraction Time.deltaTime*speed of the remaining gap (e.g. 0.02*5 =
		// 0.1), so the body slows near each end.
		rigidbody.position = Vector3.Lerp(transform.position, destination.position, Time.deltaTime * speed);
		float distance = Vector3.Distance(transform.position, destination.position);
		if (distance <= 1){
			if (destination == startPoint){
				destination = endPoint;
			} else {
				destination = startPoint;
			}
		}
	}
}
