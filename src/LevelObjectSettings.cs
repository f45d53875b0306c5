/*
 * Stores and restores editor state for a placed level object: its start pose, the child poses of
 * elastic objects or of the current bike, and the rigidbodies whose kinematic state follows
 * "ToggleGravity". CheckGravity freezes bodies by making them kinematic. When resuming in game
 * state, it saves and restores their velocities through lists kept index-aligned with rigidBodies.
 * SetType applies the breakable type through the Breakable component, and SwitchType cycles it.
 * Awake caches components and Start collects bodies, so gravity calls before Start touch nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelObjectSettings : MonoBehaviour {

	public bool bike;

	public Transform parent;
	public Renderer rend;
	

	public Vector3 startLocalPosition;
	public Quaternion startLocalRotation;
	/// <summary>
	/// Each pose list is index-aligned with allChildren and filled only during Awake or Start.
	/// </summary>
	List<Vector3> childrenStartLocalPositions = new List<Vector3>();
	List<Quaternion> childrenstartLocalRotation = new List<Quaternion>();

	public Transform [] allChildren;

	public bool gravity;
	public bool useType;
	public Level.ObjectType type;
	
	[HideInInspector]
	public Material startMaterial;
	[HideInInspector]
	public Breakable breakableScript;
	[HideInInspector]
	public FreezeConstraints freezeConstraintsScript;
	[HideInInspector]
	public Snap snapScript;
	[HideInInspector]
	public float rotationY;

    public LayerMask ragdollLayerMask;

    public bool rotate = true;
	public bool move = true;
	public bool delete = true;
	public bool rotateY = true;
	public bool duplicate = true;
	public bool useGravity = true;

	/// <summary>
	/// These three lists have one entry per tracked body, so index i refers to the same body in
	/// each list.
	/// </summary>
	List<Rigidbody> rigidBodies = new List<Rigidbody>();
	List<Vector3> lastVelocities = new List<Vector3>();
	List<Vector3> lastAngVelocities = new List<Vector3>();


	void Awake () {
		startLocalPosition = transform.localPosition;
		startLocalRotation = transform.localRotation;
		// Only elastic objects capture their own child poses here; bike objects capture the
		// current bike's children in Start.
		if (type == Level.ObjectType.Elastic) {
			allChildren = GetComponentsInChildren<Transform> ();

			foreach (Transform child in allChildren) {
				childrenStartLocalPositions.Add (child.localPosition);
				childrenstartLocalRotation.Add (child.localRotation);
			}

		}

		breakableScript = GetComponent<Breakable> ();
		// Without a Breakable component the type option is turned off. Without FreezeConstraints,
		// Y rotation is turned off in the same way.
		if(breakableScript == null )
			useType = false;
		
		freezeConstraintsScript = GetComponent<FreezeConstraints> ();
		if (freezeConstraintsScript == null)
			rotateY = false;

		snapScript = GetComponent<Snap> ();

		if (bike)
			gravity = true;

	}

	void Start () {
		// A material assigned before Start is kept rather than overwritten by the renderer's
		// material.
		if (startMaterial == null)
			startMaterial = rend.sharedMaterial;
		
	

		if (bike) {

			allChildren = InGameController.Instance.currentBike.GetComponentsInChildren<Transform> ();
			foreach (Transform child in allChildren) {
				childrenStartLocalPositions.Add (child.localPosition);
				childrenstartLocalRotation.Add (child.localRotation);
			}

            Rigidbody[] bikeRigids = InGameController.Instance.currentBike.GetComponentsInChildren<Rigidbody>();
            foreach (Rigidbody bikeRigid in bikeRigids) {
                
                // Of the bike's bodies, only those on ragdollLayerMask layers are tracked and
                // frozen.
                if((ragdollLayerMask.value & 1 << bikeRigid.gameObject.layer) > 0)
                {
                    rigidBodies.Add(bikeRigid);
                    lastVelocities.Add(Vector3.zero);
                    lastAngVelocities.Add(Vector3.zero);
                }
            }
        } else {
			Rigidbody[] rigids = GetComponentsInChildren<Rigidbody> ();
			
			foreach (Rigidbody rigid in rigids) {
				
				rigidBodies.Add (rigid);
				lastVelocities.Add (Vector3.zero);
				lastAngVelocities.Add (Vector3.zero);
			}
		}

		// Bodies start kinematic unless gravity testing is active in the editor and gravity is set
		// for this object.
		if ((InGameController.Instance.levelEditor != null) && (LevelEditor.Instance.testingGravity))
			CheckGravity (gravity);
		else
			CheckGravity(false);
	}

	public bool CheckSnap(){
		if (snapScript != null)
			return snapScript.isActive;
		return false;
	}

	public void EnableSnap(){
		if (snapScript != null)
			snapScript.ActivateSnapping();
	}

	public void DisableSnap(){
		if (snapScript != null)
			snapScript.DeActivateSnapping();
	}

	public void ShowSnap(){
		if (snapScript != null)
			snapScript.ShowSnapPoints();
	}



	/// <summary>
	/// Standard leaves the material unchanged. The two breakable types enable the script and take
	/// its material, passing true only for TimeBreakable. Both cases need a Breakable component to
	/// be present.
	/// </summary>
	public void SetType(){

			switch(type){

		case Level.ObjectType.Standard:
			
			break;
		case Level.ObjectType.Breakable:
			if (!breakableScript.enabled)
				breakableScript.enabled = true;
			
			rend.sharedMaterial = breakableScript.SetBreakableType(false);
			break;
		case Level.ObjectType.TimeBreakable:
			if (!breakableScript.enabled)
				breakableScript.enabled = true;
			
			rend.sharedMaterial = breakableScript.SetBreakableType(true);
			break;
			}
	}

	/// <summary>
	/// The angle is stored even when there is no FreezeConstraints component to apply it.
	/// </summary>
	public void SetYRotation(float angle){
		rotationY = angle;

		if (freezeConstraintsScript != null)
			freezeConstraintsScript.SetYRotation (rotationY);
	}

	public void SwitchYRotation(){
		rotationY = freezeConstraintsScript.RotateY ();
	}

	/// <summary>
	/// Cycles Standard → Breakable → TimeBreakable → Standard. The first two steps briefly enable
	/// the Breakable script to get the next material, then disable it again. The step back to
	/// Standard returns startMaterial.
	/// </summary>
	public Material SwitchType(){

		Material updatedMaterial = startMaterial;
		switch(type){
			
			case Level.ObjectType.Standard:
			type = Level.ObjectType.Breakable;
			if (!breakableScript.enabled)
				breakableScript.enabled = true;
			updatedMaterial = breakableScript.SwitchBreakableType();
			breakableScript.enabled = false;
				break;
			case Level.ObjectType.Breakable:
			type = Level.ObjectType.TimeBreakable;
			if (!breakableScript.enabled)
				breakableScript.enabled = true;
			updatedMaterial = breakableScript.SwitchBreakableType();
			breakableScript.enabled = false;
				break;
			case Level.ObjectType.TimeBreakable:
			type = Level.ObjectType.Standard;
			if (breakableScript.enabled)
				breakableScript.enabled = false;
				break;
		}

		return updatedMaterial;
	}

	public Material GetObjectMaterial(){
		
		return rend.sharedMaterial;
	}

	/// <summary>
	/// The new flag takes effect on the bodies at once only during editor gravity testing;
	/// otherwise it applies at the next gravity toggle.
	/// </summary>
	public void SetGravity(bool isGravity){
		gravity = isGravity;
		if ((InGameController.Instance.levelEditor != null) && (LevelEditor.Instance.testingGravity))
			CheckGravity(gravity);
	}

	/// <summary>
	/// With g false, bodies become kinematic, and when resume is set their velocities are saved
	/// first. With g true, bodies become dynamic, and when resume is set the saved velocities are
	/// restored. For example, a body moving at 3 m/s when the game freezes continues at 3 m/s once
	/// it is unfrozen.
	/// </summary>
	void CheckGravity(bool g, bool resume = false){

		for (int i = 0; i < rigidBodies.Count; i++) {
			if (!g) {
				if (resume) {
					lastVelocities [i] = rigidBodies [i].velocity;
					lastAngVelocities [i] = rigidBodies [i].angularVelocity;
				}

				rigidBodies [i].isKinematic = true;
			} else {
				
				rigidBodies [i].isKinematic = false;
				if(resume){
				rigidBodies [i].velocity = lastVelocities[i];
				rigidBodies [i].angularVelocity = lastAngVelocities [i];
				}
			}
		}
	}


	/// <summary>
	/// Replaces the pose that ResetObject returns to, without moving the object now.
	/// </summary>
	public void SetPosionAndRotation(Vector3 pos, Quaternion rot){
		startLocalPosition = pos;
		startLocalRotation = rot;
	}

	void OnEnable () {
		if (!this.enabled)
			return;
		
		// OnDisable repeats the same condition so that it removes exactly the handler added here.
		// The pairing holds only if useGravity, bike and type keep their values while the
		// component is enabled.
		if (useGravity || bike || type == Level.ObjectType.Elastic)
			EventManager.StartListening ("ToggleGravity", ToggleGravity);

		EventManager.StartListening ("ResetObjects", ResetObject);
	}
	void OnDisable () {
		
		if (useGravity || bike || type == Level.ObjectType.Elastic)
			EventManager.StopListening ("ToggleGravity", ToggleGravity);
		
		EventManager.StopListening ("ResetObjects", ResetObject);
	}

	/// <summary>
	/// In editor state, bodies follow the gravity flag only while testing gravity; otherwise they
	/// freeze without saving velocities. In game state, bodies resume with their saved velocities
	/// unless the game is frozen, in which case velocities are saved and the bodies freeze. SetType
	/// is reapplied each time bodies are released.
	/// </summary>
	public void ToggleGravity(){

		if (InGameController.Instance.gameState == InGameController.GameState.Editor) {
		
				if (LevelEditor.Instance.testingGravity){
					CheckGravity (gravity);
					SetType ();
				}
				else
					CheckGravity(false);
					
		}
		else if (InGameController.Instance.gameState == InGameController.GameState.Game){
			
			if (!InGameController.Instance.freezed){
				CheckGravity(gravity, true);
					SetType ();
				}
				else
					CheckGravity(false, true);
			
		}
	}


	public void ResetObject(){
		
		if (bike) {
			
			// Child poses are written back by index, so allChildren must still list the same
			// transforms in the order they were captured.
			InGameController.Instance.ragdoll.ParentBack ();
			for (int i = 0; i < allChildren.Length; i++) {
				
				allChildren [i].localPosition = childrenStartLocalPositions [i];
				allChildren [i].localRotation = childrenstartLocalRotation [i];
			}
			InGameController.Instance.ragdoll.FromRagdoll ();
			InGameController.Instance.breakableBones.FixBones ();
		} else if (type == Level.ObjectType.Elastic) {
			
			for (int i = 0; i < allChildren.Length; i++) {
				
				allChildren [i].localPosition = childrenStartLocalPositions [i];
				allChildren [i].localRotation = childrenstartLocalRotation [i];
			}
		}
		
		transform.localPosition = startLocalPosition;
		transform.localRotation = startLocalRotation;
		
		
		// Saved velocities are cleared, so a later resume starts every body at rest.
		for (int i = 0; i < rigidBodies.Count; i++) {
				
					lastVelocities[i] = Vector3.zero;
					lastAngVelocities[i] = Vector3.zero;
				}
	}
}
