using UnityEngine;

/// <summary>
/// Drives the bike from InGameController's control values: motor torque on the back wheel, lean
/// torque on the frame, and a push forward when a Boost is picked up. The bike rides along +Z
/// (its forward), so wheels spin and the frame leans about its right axis.
/// </summary>
public class BikeMotor : MonoBehaviour {

	public float maxSpeed = 20f;
	public float motorTorque = 60f;
	public float leanTorque = 30f;
	public float boostForce = 10f;

	// Current throttle, -1 (brake / reverse) .. 1 (accelerate); CharacterPhysicController tilts
	// the head with it.
	[HideInInspector]
	public float torque;

	Rigidbody frame;
	Rigidbody backWheel;

	void Start () {
		frame = transform.Find("Frame").GetComponent<Rigidbody>();

		foreach (Wheel wheel in GetComponentsInChildren<Wheel>()) {
			if (!wheel.front)
				backWheel = wheel.GetComponent<Rigidbody>();
		}
	}

	void FixedUpdate () {
		InGameController game = InGameController.Instance;
		if (game == null || game.gameState != InGameController.GameState.Game || game.freezed || game.dead) {
			torque = 0f;
			return;
		}

		torque = Mathf.Clamp(game.AccelValue - game.BrakeValue, -1, 1);

		// The motor stops pushing along the way the bike already rides at maxSpeed; against it, it
		// always works.
		float forwardSpeed = Vector3.Dot(frame.velocity, frame.transform.forward);
		if (backWheel != null && (torque * forwardSpeed <= 0f || Mathf.Abs(forwardSpeed) < maxSpeed))
			backWheel.AddTorque(frame.transform.right * torque * motorTorque);

		// Positive torque about right pitches the nose down.
		float lean = game.LeanForwardValue - game.LeanBackValue;
		if (lean != 0f)
			frame.AddTorque(frame.transform.right * lean * leanTorque);
	}

	void Boost () {
		if (frame == null)
			return;

		frame.AddForce(frame.transform.forward * boostForce, ForceMode.VelocityChange);
	}

	void OnEnable () {
		if (!enabled)
			return;

		EventManager.StartListening("Boost", Boost);
	}

	void OnDisable () {
		EventManager.StopListening("Boost", Boost);
	}
}
