/*
 * Tracks one bike wheel: static slots for the front and back instance, ground contact state, and
 * pinning of the wheel body to a follow point each physics step. Only the back wheel records the
 * contact normal, point and surface and turns a child "WheelDir" object to face along the ground.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class Wheel : MonoBehaviour {
	public static Wheel Back;

	public static Wheel Front;

	public bool front;

	public bool onTheGround;

	[HideInInspector]
	public Vector3 groundNormal;

	[HideInInspector]
	public Vector3 groundContact;

	public Vector3 wheelDirection;

	[HideInInspector]
	public Transform groundTransform;

	public Transform posFix;

	public Vector3 posOffset;

	public Transform visualWheel;

	[HideInInspector]
	public Collider coll;
	private Rigidbody rigid;

	public GameObject wheelDir;

	/// <summary>
	/// Nothing shown sets this to false, so pinning stays on whenever posFix is assigned.
	/// </summary>
	bool isFixPos = true;

	void Awake () {
		if(front){
			Wheel.Front = this;
		} else {
			Wheel.Back = this;

			// Only the back wheel creates this child. A front wheel keeps whatever the inspector
			// assigned.
			wheelDir = new GameObject();

			wheelDir.name = "WheelDir";
			wheelDir.transform.SetParent(transform);
			wheelDir.transform.localPosition = Vector3.zero;
		}
		rigid = GetComponent<Rigidbody> ();
		coll = GetComponent<Collider>();
	}

	void FixedUpdate () {
		if(posFix != null && isFixPos){
			rigid.position = posFix.position + posOffset;
		}

		if (visualWheel != null) {
			visualWheel.rotation = rigid.rotation;
		}
	}

	void OnCollisionStay(Collision collisionInfo) {	
		
		onTheGround = true;

		if(!front){
			// Only the first contact point is used.
			ContactPoint contact = collisionInfo.contacts[0];

			// On flat ground the normal (0, 1, 0) crossed with (-1, 0, 0) gives (0, 0, 1), world
			// forward. A normal along the x axis gives zero, which the next check skips.
			wheelDirection = Vector3.Cross(contact.normal, -Vector3.right);
			if (wheelDirection != Vector3.zero) {
				wheelDir.transform.rotation = Quaternion.LookRotation(wheelDirection);
			}

			groundNormal = contact.normal;
			groundContact = contact.point;
			groundTransform = contact.otherCollider.transform;
		}
	}

	void OnCollisionExit () {
		// Any collider leaving clears the flag. The next OnCollisionStay sets it again while
		// another contact remains.
		onTheGround = false;
	}

	void OnEnable () {
		if(!enabled){
			return;
		}

		EventManager.StartListening ("RebuildLevel", ResetWheel);
	}

	void OnDisable () {
		EventManager.StopListening ("RebuildLevel", ResetWheel);
	}

	void ResetWheel () {
		// Clears the ground flag when the level is rebuilt.
		onTheGround = false;
	}

	void EnableFixPos () {
	}

	void DisableFixPos () {
	}
}
