/*
 * Solves two-bone IK for a limb (root, mid, end) toward a target, with elbowTarget setting the
 * bend plane. The result is either written to the transforms or sent to the joints as drive
 * targets. Start caches the joints, bodies, base drive springs and side-dependent constants, then
 * disables the component. While it is enabled, OnEnable limits the joint motions and Update solves
 * and applies the pose every frame. Disabling the component frees the motions again, which is how
 * BreakableBones hands a broken limb back to physics.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
public class ConfigurableJointIK : MonoBehaviour {

	public Transform root;
	public Transform mid;
	public Transform end;

	private Quaternion rootRotation;
	private Quaternion midRotation;

	private ConfigurableJoint rootJoint;
	private ConfigurableJoint midJoint;

	private Rigidbody rootRBody;
	private Rigidbody midRBody;

	private Quaternion rootStartRotation;
	private Quaternion midStartRotation;

	public Transform elbowTarget;
	public Transform target;

	public bool animatePhysics = false;
	
	/// <summary>
	/// Selects the mirror constants in Start: true gives fixAngle -90, a -90° twist and side -1;
	/// false gives 90, -270° and 1.
	/// </summary>
	public bool armOrLeg = false;

	private float fixAngle;
	private Vector3 twistFix;
	private int switchSide;

	private JointDrive rootAngularXDrive;
	private JointDrive rootAngularYZDrive;
	private JointDrive midAngularXDrive;
	private JointDrive midAngularYZDrive;

	/// <summary>
	/// The base springs read in Start. Update adds body speed to these each frame, so the increase
	/// never accumulates.
	/// </summary>
	private float rootAngularXSpring;
	private float rootAngularYZSpring;
	private float midAngularXSpring;
	private float midAngularYZSpring;

	void Start () {
		rootStartRotation = root.localRotation;
		midStartRotation = mid.localRotation;

		rootJoint = root.GetComponent<ConfigurableJoint>();
		midJoint = mid.GetComponent<ConfigurableJoint>();

		rootRBody = root.GetComponent<Rigidbody>();
		midRBody = mid.GetComponent<Rigidbody>();

		rootAngularXDrive = rootJoint.angularXDrive;
		rootAngularYZDrive = rootJoint.angularYZDrive;
		
		midAngularXDrive = midJoint.angularXDrive;
		midAngularYZDrive = midJoint.angularYZDrive;
		
		rootAngularXSpring = rootJoint.angularXDrive.positionSpring;
		rootAngularYZSpring = rootJoint.angularYZDrive.positionSpring;
		
		midAngularXSpring = midJoint.angularXDrive.positionSpring;
		midAngularYZSpring = midJoint.angularYZDrive.positionSpring;

		if(armOrLeg){
			fixAngle = -90f;
			twistFix = new Vector3(-90f, 0f, 0f);
			switchSide = -1;
		} else {
			fixAngle = 90f;
			twistFix = new Vector3(-270f, 0f, 0f);
			switchSide = 1;
		}

		// Disabling here runs OnDisable, so every limb starts with free joint motions until
		// something enables it.
		enabled = false;
	}

	void OnEnable () {
		// OnEnable can run before Start, when the joint fields are still unset, so they are
		// fetched here if missing.
		if(!rootJoint){
			rootJoint = root.GetComponent<ConfigurableJoint>();
		}
		rootJoint.angularXMotion = ConfigurableJointMotion.Limited;
		rootJoint.angularYMotion = ConfigurableJointMotion.Limited;
		rootJoint.angularZMotion = ConfigurableJointMotion.Limited;

		if(!midJoint){
			midJoint = mid.GetComponent<ConfigurableJoint>();
		}
		midJoint.angularXMotion = ConfigurableJointMotion.Limited;
		midJoint.angularYMotion = ConfigurableJointMotion.Limited;
		midJoint.angularZMotion = ConfigurableJointMotion.Limited;
	}

	void OnDisable () {
		if(!rootJoint){
			rootJoint = root.GetComponent<ConfigurableJoint>();
		}
		rootJoint.angularXMotion = ConfigurableJointMotion.Free;
		rootJoint.angularYMotion = ConfigurableJointMotion.Free;
		rootJoint.angularZMotion = ConfigurableJointMotion.Free;
		
		if(!midJoint){
			midJoint = mid.GetComponent<ConfigurableJoint>();
		}
		midJoint.angularXMotion = ConfigurableJointMotion.Free;
		midJoint.angularYMotion = ConfigurableJointMotion.Free;
		midJoint.angularZMotion = ConfigurableJointMotion.Free;
	}

	void Update () {
		IK ();
		// Without physics the solved rotations are written straight to the transforms. Otherwise
		// the bodies are woken and the joints are retargeted relative to their start rotations.
		if(!animatePhysics){
			root.localRotation = rootRotation;
			mid.localRotation = midRotation;		
		} else {
			if(rootRBody.IsSleeping()){
				rootRBody.WakeUp();
			}
			rootJoint.SetTargetRotationLocal(rootRotation, rootStartRotation);

			if(midRBody.IsSleeping()){
				midRBody.WakeUp();
			}
			midJoint.SetTargetRotationLocal(midRotation, midStartRotation);

			// Stiffness grows with speed. For example, a base spring of 100 on a body moving at 3
			// m/s becomes 103 for this frame.
			rootAngularXDrive.positionSpring = rootAngularXSpring + rootRBody.velocity.magnitude;
			rootAngularYZDrive.positionSpring = rootAngularYZSpring + rootRBody.velocity.magnitude;
			
			midAngularXDrive.positionSpring = midAngularXSpring + midRBody.velocity.magnitude;
			midAngularYZDrive.positionSpring = midAngularYZSpring + midRBody.velocity.magnitude;
			
			rootJoint.angularXDrive = rootAngularXDrive;
			rootJoint.angularYZDrive = rootAngularYZDrive;
			
			midJoint.angularXDrive = midAngularXDrive;
			midJoint.angularYZDrive = midAngularYZDrive;
		}
	}

	void IK () {

		// x is the upper segment length, j the lower segment length, and v the distance from root
		// to target.
		float x = Vector3.Distance (root.position, mid.position);
		float j = Vector3.Distance (mid.position, end.position);
		float v = Vector3.Distance(target.position, root.position);

		Quaternion nJoint = Quaternion.identity;
		Quaternion rJoint = Quaternion.identity;

		// Aims the root forward at the target, with its up axis toward elbowTarget, which fixes
		// the plane the limb bends in.
		rJoint.SetLookRotation(target.position - root.position, elbowTarget.position - root.position);

		// A target closer than the length difference of the segments folds the mid joint to 180°.
		// A target farther than their sum straightens it to 0°. In both cases the mid joint keeps
		// its current x and z angles.
		if(Mathf.Abs(x - j) > v){
			Vector3 aFix = new Vector3(mid.localEulerAngles.x, 180f, mid.localEulerAngles.z);
			midRotation = Quaternion.Euler(aFix);

			nJoint.eulerAngles = new Vector3(0f, -270f, 0f);
		} else if(Mathf.Abs(x + j) < v) {
			Vector3 aFix = new Vector3(mid.localEulerAngles.x, 0f, mid.localEulerAngles.z);
			midRotation = Quaternion.Euler(aFix);
			
			nJoint.eulerAngles = new Vector3(0f, -270f, 0f);
		} else {
			// By the law of cosines, with x = j = 1 and v = √2, the mid term is asin(0) = 0, so
			// the mid angle is fixAngle. The root term is asin(2 / (2√2)) = 45°, minus 90 gives
			// -45° about z.
			midRotation = Quaternion.AngleAxis(switchSide * Mathf.Asin((x * x + j * j - v * v) / (2 * x * j)) * 180/Mathf.PI + fixAngle, Vector3.up);
			
			nJoint.eulerAngles = new Vector3(0f, -270f, Mathf.Asin((v * v + x * x - j * j) / (2 * v * x)) * 180/Mathf.PI - 90f);
		}

		rootRotation = rJoint * nJoint;
		
		// The side-dependent twist is applied after the aim, and the result is then expressed in
		// the parent's space.
		rootRotation *= Quaternion.AngleAxis(twistFix.x, Vector3.right);

		if(root.parent){
			rootRotation = Quaternion.Inverse(root.parent.rotation) * rootRotation;
		}
	}
}
