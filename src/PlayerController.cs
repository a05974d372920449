/*
 * Drives the player: while control is on, pressing adds gravity and a constant force and hangs a
 * spring rope from whatever an upward ray finds ahead, and releasing drops the force and the rope.
 * FixedUpdate keeps the rope's far end following a moving platform it caught. Trigger contacts add
 * coins or score, while any solid collision ends the run, hides the body and bursts it into voxel
 * particles. The Restart methods undo that collision state and reset position, physics and the
 * tutorial flag.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {

    /// <summary>
    /// Update ignores all input while this is false; OnCollisionEnter clears it and Restart leaves
    /// it unchanged.
    /// </summary>
    public bool canControl;
	public float xForce = 3;
	public float spring = 20;
	public float damper = 0.2f;
	/// <summary>
	/// Added on each press and destroyed on release, so FixedUpdate checks it against null between
	/// presses.
	/// </summary>
	public SpringJoint joint;

    ConstantForce force;
	public ParticleSystem particleSplash;
	/// <summary>
	/// Makes the tutorial hide only on the first press after a RestartFirstClick.
	/// </summary>
	bool firstClick = false;

	public Sprite normalExpression;
	public Sprite effortExpression;
	public SpriteRenderer[] expressions;
	Rigidbody rigidbody;
	Vector3 particlePos;
	VoxelParticleSystem voxelParticleSystem;

	public Transform movingPlatform;
	/// <summary>
	/// Gap between the caught platform and the rope end, recorded at attach time so the end keeps
	/// that spacing.
	/// </summary>
	public Vector3 movingPlatformOffset = Vector3.zero;

	// Use this for initialization
	void Awake () {
		force = GetComponent<ConstantForce>();
		rigidbody = GetComponent<Rigidbody>();
		force.enabled = false;
		particlePos = particleSplash.transform.localPosition;
		// With no sprite assigned, the first renderer's current sprite becomes the one DestroyRope
		// restores; this needs expressions to be non-empty.
		if (normalExpression == null) {
			normalExpression = expressions[0].sprite;
		}
		voxelParticleSystem = GetComponent<VoxelParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
        if (!canControl)
            return;

        if (Input.GetMouseButtonDown(0)) {

			SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_TAPS_1", 1);
			SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_TAPS_2", 1);
			SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_TAPS_3", 1);
			SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_TAPS_4", 1);

			// Gravity stays off until the first press; RestartRigidBody turns it off again.
			rigidbody.useGravity = true;
            force.enabled = true;
            CreateRope();            
            if (!firstClick)
            {
                 firstClick = true;
                InterfaceController.instance.ShowTutorial(false);
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            force.enabled = false;
            DestroyRope();
        }
    }
	void FixedUpdate () {
		if(movingPlatform != null && joint != null) {
			// Example: a platform at x=4 caught with the rope end at x=3 gives an offset of 1, so
			// after the platform moves to x=6 the end sits at x=5.
			joint.connectedAnchor = new Vector3(movingPlatform.position.x, movingPlatform.position.y, 0) - movingPlatformOffset;
		}
	}
    /// <summary>
    /// The rope is removed before reactivation, and the rigidbody is reset after the position, so
    /// the body starts still and non-kinematic at newPosition.
    /// </summary>
    public void Restart(Vector3 newPosition)
    {
        DestroyRope();
        gameObject.SetActive(true);
        
        EnableMeshAndCollider();
        RestartPositionAndAngle(newPosition);
        RestartRigidBody(); 

        force.enabled = false;
        
        RestartFirstClick();
		voxelParticleSystem.Restart();
    }

    public void Restart()
    {
        Restart(Vector3.zero);
    }
    

    public void RestartFirstClick()
    {
        firstClick = false;
    }

    public void RestartRigidBody()
    {
        if (rigidbody != null)
        {
            // Undoes the kinematic freeze that OnCollisionEnter applies.
            GetComponent<Rigidbody>().isKinematic = false;
			rigidbody.useGravity = false;
            rigidbody.velocity = Vector3.zero;
            rigidbody.angularVelocity = Vector3.zero;
        }
    }

    public void RestartPositionAndAngle(Vector3 newPosition)
    {
        transform.position = newPosition;
        transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Each call adds a fresh SpringJoint; pinning the far end by hand keeps Unity from placing it
    /// automatically.
    /// </summary>
    void CreateRope() {
		joint = gameObject.AddComponent<SpringJoint>();
		joint.autoConfigureConnectedAnchor = false;
		joint.spring = spring;
		joint.damper = damper;

		// Example: a player at x=2 with xForce 3 casts from x=5 straight up for at most 15 units;
		// on a miss the hit keeps its default point, so the end goes to y=0.
		Vector3 point = transform.position + Vector3.right*xForce;
		RaycastHit hit = new RaycastHit();
		
		Physics.Raycast(point, Vector3.up, out hit, 15);
		
		float yPosition = hit.point.y;
		
		joint.anchor = new Vector3(0,0.5f,0);
		joint.connectedAnchor = new Vector3(point.x, yPosition, 0);

		// Only hits on the "Moving Platform" layer are tracked, and the offset uses the anchor
		// just set above.
		if (hit.transform != null && hit.transform.gameObject.layer == LayerMask.NameToLayer("Moving Platform")) {
			movingPlatform = hit.transform;
			movingPlatformOffset = movingPlatform.position - joint.connectedAnchor;
		}

		particleSplash.transform.eulerAngles = new Vector3(340,90,0);
		particleSplash.Play();

		foreach (var item in expressions) {
			item.sprite = effortExpression;
		}
        SoundManager.PlaySFX("line");
	}

	/// <summary>
	/// Clearing movingPlatform stops FixedUpdate from moving a joint that is about to go.
	/// </summary>
	void DestroyRope() {
		movingPlatform = null;
		
		foreach (var item in expressions) {
			item.sprite = normalExpression;
		}
		Destroy(joint);
    }

	void OnTriggerEnter (Collider col) {
        if (col.tag == "Coin")
        {
            UnitySingleton<GameController>.instance.AddCoin();
            SoundManager.PlaySFX("coin");
            GameObject coinFX = Instantiate(UnitySingleton<GameController>.instance.coinPickFxPrefab, transform.position, Quaternion.identity);
            // The pickup effect is lifted 0.05 above the player's position.
            coinFX.transform.Translate(new Vector3(0, 0.05f, 0));
            Destroy(col.gameObject);
        }
        if (col.tag == "Score")
        {
            UnitySingleton<GameController>.instance.AddScore();
            // Disabling the trigger lets each score gate count only once.
            col.enabled = false;
        }
    }

	/// <summary>
	/// Any solid contact ends the run: the body goes kinematic, and its relative velocity feeds the
	/// voxel burst.
	/// </summary>
	void OnCollisionEnter (Collision col) {
        DestroyRope();
        DisableMeshAndCollider();
        canControl = false;
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<VoxelParticleSystem>().Run(col.relativeVelocity);
        UnitySingleton<GameController>.instance.GameOver();
        SoundManager.PlaySFX("death");
    }

	void DisableMeshAndCollider() {
		GetComponent<Collider>().enabled = false;
		// Requires a child object named "Mesh", or Find returns null.
		transform.Find("Mesh").gameObject.SetActive(false);
	}

	void EnableMeshAndCollider() {
		GetComponent<Collider>().enabled = true;
		transform.Find("Mesh").gameObject.SetActive(true);
	}
}
