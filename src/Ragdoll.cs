/*
 * Switches a rider between an animated state driven by IK and a physics ragdoll. Awake records
 * every Transform under Bike as a RagdollObject. It keeps each rigidbody's original constraints
 * and makes bodies on ragdollLayerMask kinematic with their colliders off. ToRagdoll runs on a
 * hard hit, a lasting contact or the "Ragdoll" event. It frees those bodies with half the last
 * recorded velocity, hands control from IK to ConfigurableJointIK and retargets the camera, and
 * FromRagdoll reverses these steps. While not ragdolled, FixedUpdate keeps the character collider
 * on mainBone and records velocityBeforeHit.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ragdoll : MonoBehaviour {
	[System.Serializable]
	public class RagdollObject {
		public Rigidbody rigidbody;
		public Collider collider;
		public RigidbodyConstraints constraints;

		public RagdollObject(Transform t) {
			if (t.GetComponent<Rigidbody>()) {
				rigidbody = t.GetComponent<Rigidbody>();
				constraints = rigidbody.constraints;
			}
			if (t.GetComponent<Collider>()) {
				collider = t.GetComponent<Collider>();
			}
		}
	}
	private List<RagdollObject> ragdollObjects = new List<RagdollObject>();

	public float force = 5f;

	public GameObject Bike;

	public Collider characterCollider;
	public Rigidbody characterRigidbody;

	private ConfigurableJoint characterPelvisJoint;
	public GameObject mainBone;
	Rigidbody mainBoneRigidbody;

	IK[] iks;
	ConfigurableJointIK[] physicIKs;

	public bool ragdoll = false;

	private Rigidbody frame;
	private Texture2D texture;

	void Awake() {
        characterPelvisJoint = GetComponent<ConfigurableJoint>();

        // The result includes Bike's own transform as well as all its descendants.
        var ragdollComponents = Bike.GetComponentsInChildren<Transform>();
		foreach (var component in ragdollComponents) {
			ragdollObjects.Add(new RagdollObject(component));

            if (ragdollObjects[ragdollObjects.Count - 1].rigidbody != null)
            {
                Rigidbody r = ragdollObjects[ragdollObjects.Count - 1].rigidbody;
                // Only objects on ragdollLayerMask are changed here. Others keep their physics
                // state, though ToRagdoll still clears their constraints.
                if((ragdollLayerMask.value & (1 << r.gameObject.layer)) > 0)
                    r.isKinematic = true;
            }
            if (ragdollObjects[ragdollObjects.Count - 1].collider != null)
            {
                Collider c = ragdollObjects[ragdollObjects.Count - 1].collider;
                if ((ragdollLayerMask.value & (1 << c.gameObject.layer)) > 0)
                    c.enabled = false;
            }
        }

        characterCollider.enabled = true;
		characterRigidbody.isKinematic = false;
		characterRigidbody.interpolation = RigidbodyInterpolation.None;

		// Bike needs a direct child named "Frame" with a Rigidbody. It is the body the pelvis
		// joint reconnects to and the parent used by ParentBack.
		frame = Bike.transform.Find("Frame").GetComponent<Rigidbody>();
		iks = GetComponentsInChildren<IK>();
		physicIKs = GetComponentsInChildren<ConfigurableJointIK>();

		mainBoneRigidbody = mainBone.GetComponent<Rigidbody>();
	}

	public void ToRagdoll() {
		// A repeated call is a no-op, so a second hit or event cannot fire the event or sound
		// twice.
		if (ragdoll)
			return;

		ragdoll = true;

		EventManager.TriggerEvent("ToRagdoll");

		foreach(var ragdollObject in ragdollObjects) {
			if (ragdollObject.rigidbody != null)
            {
                if((ragdollLayerMask.value & (1 << ragdollObject.rigidbody.gameObject.layer)) > 0)
                {
                    ragdollObject.rigidbody.isKinematic = false;
                    // Uses the velocity from the last FixedUpdate before the switch, halved, so 10
                    // m/s forward becomes 5 m/s.
                    ragdollObject.rigidbody.velocity = velocityBeforeHit / 2;
                    ragdollObject.rigidbody.angularVelocity = characterRigidbody.angularVelocity;
                }
                // Constraints are cleared on every recorded body, on the mask or not. FromRagdoll
                // restores them from the snapshot.
                ragdollObject.rigidbody.constraints = RigidbodyConstraints.None;
            }
            if (ragdollObject.collider != null && (ragdollLayerMask.value & (1 << ragdollObject.collider.gameObject.layer)) > 0) {
				ragdollObject.collider.enabled = true;
			}
		}

		foreach(var ik in iks) {
			// End bones return to their recorded local rotation before IK stops driving them.
			ik.ResetEndRotation();
			ik.enabled = false;
		}

		foreach(var physicIK in physicIKs) {
			physicIK.enabled = true;
		}

		if (CameraFollow.Instance.enabled)
			CameraFollow.Instance.ChangeTarget(mainBone.transform, mainBoneRigidbody);

		// The character body becomes kinematic and its pelvis joint is detached from the frame, so
		// only the ragdoll bodies move the rig.
		characterRigidbody.isKinematic = true;
		characterPelvisJoint.connectedBody = null;
		characterCollider.enabled = false;

		// Moves the rider under Bike. ParentBack moves it under the frame instead.
		transform.SetParent(Bike.transform);
	}

	public void ParentBack()
	{
		transform.SetParent(frame.transform);
	}

	public void FromRagdoll() {
		if (!ragdoll)
			return;

		ragdoll = false;

		EventManager.TriggerEvent("FromRagdoll");

		foreach (var ragdollObject in ragdollObjects) {
			if (ragdollObject.rigidbody != null)
            {
                if ((ragdollLayerMask.value & (1 << ragdollObject.rigidbody.gameObject.layer)) > 0)
                    ragdollObject.rigidbody.isKinematic = true;
                ragdollObject.rigidbody.constraints = ragdollObject.constraints;
            }
			if (ragdollObject.collider != null && (ragdollLayerMask.value & (1 << ragdollObject.collider.gameObject.layer)) > 0) {
				ragdollObject.collider.enabled = false;
			}
		}

		foreach (var ik in iks) {
			ik.enabled = true;
		}

		foreach (var physicIK in physicIKs) {
			physicIK.enabled = false;
		}

		characterRigidbody.isKinematic = false;
		// Reattaches the pelvis to the frame so the character rides with the bike again.
		characterPelvisJoint.connectedBody = frame;

		characterCollider.enabled = true;

		if(CameraFollow.Instance.enabled)
			CameraFollow.Instance.ChangeTarget(InGameController.Instance.camTarget, frame);
	}

	void FixedUpdate()
    {
		if(!ragdoll) {
            // Keeps the character collider on mainBone and clears its local z rotation.
            characterCollider.transform.position = mainBone.transform.position;
			characterCollider.transform.rotation = mainBone.transform.rotation;
			characterCollider.transform.localRotation = Quaternion.Euler(characterCollider.transform.localRotation.eulerAngles.x, characterCollider.transform.localRotation.eulerAngles.y, 0);

			// Refreshed every step until the switch, so ToRagdoll sees the speed just before
			// impact.
			velocityBeforeHit = characterRigidbody.velocity;
        }
	}

    public LayerMask ragdollLayerMask;
    public float collisionTime = 0;
    public Vector3 velocityBeforeHit;

	#region hitSounds
	public List<string> hitSounds = new List<string>();

	public float hitMax = 20f;
	public float hitMin = 3f;

	public float volumeMax = 0.9f;
    public float volumeMin = 0.4f;
    public bool randomizeVolume = true;

    public float pitchMax = 1.2f;
    public float pitchMin = 0.8f;
    public bool randomizePitch = true;
	#endregion

	#region Collision
	private void OnCollisionEnter(Collision col) {
		if (!ragdoll) {
			if (col.rigidbody != null && !col.rigidbody.isKinematic) {
				// Mass is clamped to 0..1. A 0.5 mass body with an impulse of 12 scores 6 and
				// beats force 5, and a mass of 3 counts as 1. A kinematic body or a contact
				// without a rigidbody uses the raw impulse.
				if (col.impulse.magnitude * Mathf.Clamp01(col.rigidbody.mass) > force) {
					ToRagdoll();
					DeathSound(col.impulse.magnitude * Mathf.Clamp01(col.rigidbody.mass));
				}
			} else {
				if (col.impulse.magnitude > force) {
					ToRagdoll();
					DeathSound(col.impulse.magnitude);
				}
			}
		}
	}
	private void OnCollisionStay(Collision col) {
		if(!ragdoll) {
			// Contact time adds up until OnCollisionExit resets it, so touching for more than 1
			// second in total triggers the ragdoll.
			collisionTime += Time.deltaTime;

			if(collisionTime > 1f) {
				ToRagdoll();
				// Passing hitMin gives the quietest base volume.
				DeathSound(hitMin);

                collisionTime = 0f;
            }
		}
    }
	private void OnCollisionExit()
	{
		collisionTime = 0;
	}
	#endregion

	private void DeathSound(float hitForce)
	{
		float volume = 1f;
		// Volume scales with hit strength: clamping hitForce between hitMin and hitMax then dividing
		// by hitMax gives 5/20 = 0.25 for a force of 5, never more than 1 nor less than hitMin/hitMax.
		volume = Mathf.Clamp(hitForce, hitMin, hitMax) / hitMax;
        float pitch = 1f;

        // The clamped volume is scaled again, so 0.25 becomes between 0.1 and 0.225 with the
        // defaults.
        if (randomizeVolume)
        {
            volume *= Random.Range(volumeMin, volumeMax);
        }
        if (randomizePitch)
        {
            pitch = Random.Range(pitchMin, pitchMax);
        }

        if (hitSounds.Count > 0)
        {
            // Random.Range with ints excludes the upper bound, so the index always falls inside
            // the list.
            int random = Random.Range(0, hitSounds.Count);

            SoundManager.Instance.PlaySfxAtPosition(hitSounds[random], Vector3.zero, this.transform, true,
                                                        volume, false, 0, pitch, true, 1f);
        }
	}

	#region EventHandling
	void OnEnable()
	{
		if (!this.enabled)
			return;

		EventManager.StartListening("Ragdoll", ToRagdoll);
		// Each "ToggleGravity" event flips the kinematic state of the ragdoll bodies through
		// FreezeRagdoll.
		EventManager.StartListening("ToggleGravity", FreezeRagdoll);
	}
	void OnDisable()
	{
		EventManager.StopListening("Ragdoll", ToRagdoll);
		EventManager.StopListening("ToggleGravity", FreezeRagdoll);
	}
	#endregion
	public void FreezeRagdoll()
	{
		// Acts only while ragdolled. Each call flips every masked body, so alternate events freeze
		// the ragdoll and then free it.
		if(ragdoll)
		foreach (var ragdollObject in ragdollObjects)
		{
			if (ragdollObject.rigidbody != null && (ragdollLayerMask.value & (1 << ragdollObject.rigidbody.gameObject.layer)) > 0)
			{
                if(ragdollObject.rigidbody.isKinematic)
                {
                    ragdollObject.rigidbody.isKinematic = false;
                }
                else
                {
                    ragdollObject.rigidbody.isKinematic = true;
                }
			}
      }
    }
}
