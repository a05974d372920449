using UnityEngine;

public class DrawJoint : MonoBehaviour {

	//Reference to the spring joint we want to draw the line for
	public SpringJoint joint;
	//Linerender component
	public LineRenderer lineRenderer;
	//Value used for how fast the anchor is moving
	public float lineSpeed = 50f;

	//The duration of time of the line property
	private float lineDuration = 0.07f;

	//Used for line position calculation
	private float t;
	private Vector3 connectedAnchor;


	void Start () {
		lineRenderer = (lineRenderer != null) ? lineRenderer : GetComponent<LineRenderer>();
	}

	void FixedUpdate () {

		joint = (joint != null) ? joint : GetComponent<SpringJoint>();

		// The line's first point slides from this object toward the last stored anchor as t grows;
		// t is not clamped above, so Lerp clamps it at 1.
		Vector3 origin = Vector3.Lerp(transform.position, connectedAnchor, t);

		if (joint != null)
		{
			// Keeps advancing t until the first point is within lineDuration world units of the
			// anchor, so the same value acts as both a time and a distance threshold.
			if(Vector3.Distance(origin, connectedAnchor) > lineDuration)
			{
				t += Time.deltaTime / lineDuration;
			}
			lineRenderer.enabled = true;
			
			connectedAnchor = joint.connectedAnchor;

			if (joint.connectedBody != null)
			{
				connectedAnchor += joint.connectedBody.transform.position;
			}
		}
		else
		{
			// With no joint the line retracts back toward this object and t stops at zero.
			t -= Time.deltaTime / lineDuration;

			if(t <= 0)
			{
				t = 0;
			}
		}

		lineRenderer.SetPosition(0, origin);
		lineRenderer.SetPosition(1, transform.position);
	}
}
