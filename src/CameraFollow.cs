/*
 * Drives the main camera around a single target transform inside FixedUpdate. In the normal follow
 * mode the camera sits at a fixed yaw offset with damped height and looks at a helper object. That
 * helper is pushed ahead of the target in proportion to the target rigidbody's velocity.
 * ChangeTarget switches to a zoomed mode that eases position, rotation and field of view toward
 * the new target. Zoom and shake run as coroutines, each held in a field so a new request stops
 * the old one. The level-rebuild and game-state events snap the camera back to its start pose
 * while the game is in the menu.
 */
using UnityEngine;
using System.Collections;
using System;

public class CameraFollow : MonoBehaviour {
	
	/// <summary>
	/// Assigned in Awake, so the last instance to wake wins.
	/// </summary>
	public static CameraFollow Instance;
	
	public float cameraDistance = 10f;
	public float cameraHeight = 5f;
	public float cameraHeightDamping = 2f;
	public float cameraOffsetRotation = 25f;
	/// <summary>
	/// The normalized velocity is scaled per axis by this vector. With the default, sideways motion
	/// is ignored and the look point shifts up to 3 units vertically and 1 unit in depth at full
	/// speed.
	/// </summary>
	public Vector3 targetDampingRadius = new Vector3(0f, 3f, 1f);
	public float targetDampingTime = 2f;
	public float cameraSmoothZoom = 0.2f;
	
	private float startCameraDistance;
	private float startFieldOfView;

	public Transform target;
	private Rigidbody targetRigidbody;
	public Vector3 targetOffset;

	private Vector3 dampVelocity = Vector3.zero;
	/// <summary>
	/// Stores the smoothed offset added to the look point. It is updated by SmoothDamp every
	/// physics step.
	/// </summary>
	private Vector3 dampPosition;

	public bool cameraFreezed;
	
	/// <summary>
	/// This child of the initial target is what the follow mode looks at. Only its position is ever
	/// moved.
	/// </summary>
	private GameObject viewTarget;
	
	/// <summary>
	/// When true, FixedUpdate uses the zoomed mode instead of the normal follow mode.
	/// </summary>
	private bool targetChanged;
	
	private bool inZoom;
	
	private IEnumerator zoomCoroutine;
	private IEnumerator heightCoroutine;
	
	/// <summary>
	/// This is the rest position that Shake jitters around. Both follow modes rewrite it every
	/// physics step, so a shake tracks the moving camera.
	/// </summary>
	private Vector3 neutralPos;
	private IEnumerator shakeCoroutine;
	
	void Awake () {
		Instance = this;
		viewTarget = new GameObject();
		viewTarget.name = "viewTarget";
		viewTarget.transform.parent = target;
		viewTarget.transform.localPosition = Vector3.zero;
		
		startCameraDistance = cameraDistance;

		startFieldOfView = Camera.main.fieldOfView;
		
		targetRigidbody = target.GetComponent<Rigidbody> ();
	}

	void LateUpdate () {
		if(!target || cameraFreezed || targetChanged){
			return;
		}
	}

	void FixedUpdate () {
		if(!target || cameraFreezed){
			return;
		}
		
		if(targetChanged){
			LookAtZoomed();
		} else {
			LookAt();
		}
	}

	/// <summary>
	/// Despite its name, currentRotationAngle holds the desired camera height, and the current
	/// height only lerps toward it at a rate of cameraHeightDamping per second.
	/// </summary>
	void LookAt () {
		float currentRotationAngle = target.position.y + cameraHeight;
		float currentHeight = transform.position.y;

		currentHeight = Mathf.Lerp(currentHeight, currentRotationAngle, cameraHeightDamping * Time.fixedDeltaTime);
		
		Quaternion currentRotation = Quaternion.Euler(0, cameraOffsetRotation, 0);
		transform.position = target.position;

		// Subtracting the rotated left vector places the camera cameraDistance units along the
		// right vector yawed by cameraOffsetRotation, so it views the target from the side.
		transform.position -= currentRotation * Vector3.left * cameraDistance;

		transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);
		neutralPos = transform.position;

		// Example: a velocity of (0, 0, 10) with a maxSpeed of 20 gives (0, 0, 0.5), and the
		// default radius keeps it at (0, 0, 0.5).
		Vector3 newDampPosition = Vector3.Scale((targetRigidbody.velocity / InGameController.Instance.bikeMotor.maxSpeed), targetDampingRadius);
		
		dampPosition = Vector3.SmoothDamp(dampPosition, newDampPosition, ref dampVelocity, targetDampingTime);
	
		viewTarget.transform.position = target.position + targetOffset + dampPosition;
		
		transform.LookAt(viewTarget.transform);
	}
	
	void LookAtZoomed () {	
		Vector3 xy = new Vector3(target.position.x, target.position.y + cameraHeight, target.position.z);
		Quaternion currentRotation = Quaternion.Euler(0, cameraOffsetRotation, 0);
		
		// With a 0.02 s physics step and the default cameraSmoothZoom of 0.2, the position moves
		// 10% of the remaining way each step. Rotation and field of view use a factor ten times
		// smaller, 1% per step, easing toward a fixed field of view of 40.
		transform.position = Vector3.Lerp(transform.position, xy - currentRotation * Vector3.left * cameraDistance, Time.fixedDeltaTime / (cameraSmoothZoom));
		
		neutralPos = transform.position;

		Quaternion lookAtRotation = Quaternion.LookRotation(target.position - transform.position);
		transform.rotation = Quaternion.Lerp(transform.rotation, lookAtRotation, Time.fixedDeltaTime / (cameraSmoothZoom * 10f));

		Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, 40f, Time.fixedDeltaTime / (cameraSmoothZoom * 10f));
	}

	/// <summary>
	/// Ignored while already zoomed in. It spends 2 s moving to a field of view of 80 and a
	/// distance of 5.
	/// </summary>
	public void Zoom () {
		if(!inZoom){
			if(zoomCoroutine != null){
				StopCoroutine(zoomCoroutine);
			}
			inZoom = true;
			zoomCoroutine = ZoomOnTime(2, 80f, 5f);
			StartCoroutine(zoomCoroutine);
		}
	}

	/// <summary>
	/// Valid only after Zoom, because inZoom guarantees that zoomCoroutine is set.
	/// </summary>
	public void ZoomBack () {
		if(inZoom){
			inZoom = false;
			StopCoroutine(zoomCoroutine);
			zoomCoroutine = ZoomOnTime(0.5f, 60f, startCameraDistance);
			StartCoroutine(zoomCoroutine);
		}
	}

	/// <summary>
	/// Snaps instantly instead of animating, to a field of view of 60 and the start distance.
	/// </summary>
	public void ResetZoom() {
		inZoom = false;

		if(zoomCoroutine != null){
			StopCoroutine(zoomCoroutine);
		}

		Camera.main.fieldOfView = 60f;
		cameraDistance = startCameraDistance;
	}
	
	public void SetZoom(float time, float FOV, float camDist){
		Debug.Log("Works");
		if(zoomCoroutine != null){
			StopCoroutine(zoomCoroutine);
		}
		zoomCoroutine = ZoomOnTime(time, FOV, camDist);
		StartCoroutine(zoomCoroutine);
	}

	/// <summary>
	/// Progress is 1 - time / startTime. For example, with time 2 after 1 s of unfrozen steps, both
	/// values are halfway. The clock advances only while the camera is not frozen. The final
	/// assignments snap to the exact values, and a non-positive time skips the loop.
	/// </summary>
	IEnumerator ZoomOnTime (float time, float FOV, float camDist) {
		float startTime = time;
		float startFOV = Camera.main.fieldOfView;
		float startCamDist = cameraDistance;

		while(time > 0){
			if (!cameraFreezed) {
				cameraDistance = Mathf.Lerp (startCamDist, camDist, (1f - time / startTime));
				Camera.main.fieldOfView = Mathf.Lerp (startFOV, FOV, (1f - time / startTime));

				time -= Time.fixedDeltaTime;
			}
			yield return new WaitForFixedUpdate();
		}
		Camera.main.fieldOfView = FOV;
		cameraDistance = camDist;
	}
	
	/// <summary>
	/// The name "CamTarget" returns the camera to follow mode with a field of view of 60. Any other
	/// target enters the zoomed mode and cancels a running zoom so it cannot fight the zoomed
	/// easing.
	/// </summary>
	public void ChangeTarget (Transform newTarget, Rigidbody newTargetRigidbody) {

		target = newTarget;
		
		if(target.name == "CamTarget"){
			targetChanged = false;
			Camera.main.fieldOfView = 60f;
		} else {
			targetChanged = true;
			if(zoomCoroutine != null){
				StopCoroutine(zoomCoroutine);
			}
		}

		targetRigidbody = newTargetRigidbody;
	}
	
	public void ExplosionShake(float distance){
		if(!enabled){
			return;
		}
		
		if(shakeCoroutine != null){
			StopCoroutine(shakeCoroutine);
		}
		
		shakeCoroutine = Shake(0.3f, distance);
		StartCoroutine(shakeCoroutine);
	}
	
	/// <summary>
	/// Dividing deltaTime by timeScale counts the 0.3 s in unscaled time, so slow motion does not
	/// stretch the shake.
	/// </summary>
	IEnumerator Shake (float shakeTime, float shakeDistance) {
		neutralPos = transform.position;
		while(shakeTime > 0){
			transform.position = neutralPos + UnityEngine.Random.insideUnitSphere * shakeDistance;
			shakeTime -= Time.deltaTime / Time.timeScale;
			yield return new WaitForEndOfFrame();
		}
		
		transform.position = neutralPos;
	}

	void OnEnable () {
		// Returns without subscribing when the component is disabled.
		if(!enabled){
			return;
		}
		
		EventManager.StartListening ("RebuildLevel", CamReset);
		EventManager.StartListening ("ToggleGameState", CamReset);
	}
	
	void OnDisable () {
		EventManager.StopListening ("RebuildLevel", CamReset);
		EventManager.StopListening ("ToggleGameState", CamReset);
	}
	
	public void CamReset () {
		SetStartPosition ();
	}

	/// <summary>
	/// Only acts in the Menu state. It places the camera with no height lerp or damping, reusing
	/// the follow-mode geometry, and restores the start field of view and distance.
	/// </summary>
	public void SetStartPosition () {
		if(InGameController.Instance.gameState == InGameController.GameState.Menu){
			Debug.Log ("SetStart");
			
			if(zoomCoroutine != null){
				StopCoroutine(zoomCoroutine);
			}
			if(shakeCoroutine != null){
				StopCoroutine(shakeCoroutine);
			}
			Quaternion currentRotation = Quaternion.Euler(0, cameraOffsetRotation, 0);
			transform.position = target.position;
			
			transform.position -= currentRotation * Vector3.left * cameraDistance;
			
			transform.position = new Vector3(transform.position.x, target.position.y + cameraHeight, transform.position.z);
			
			viewTarget.transform.position = target.position + targetOffset + dampPosition;
			
			transform.LookAt(viewTarget.transform);
			
			Camera.main.fieldOfView = startFieldOfView;
			cameraDistance = startCameraDistance;
		}
	}

	/// <summary>
	/// Waits one frame, then runs the given action.
	/// </summary>
	IEnumerator WaitForFrameAndExecute (Action method) {
		yield return null;
		method ();
	}
}
