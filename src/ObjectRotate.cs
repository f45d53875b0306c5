/*
 * Sets a start rotation on wake, then each frame either turns the object steadily about one axis
 * or swings it back and forth around the start angle.
 */
using UnityEngine;

public class ObjectRotate : MonoBehaviour {

	public enum Rotation {Global, Local};
	public Rotation rotation;
	public Vector3 startRotation = new Vector3(-30,70,0f);
	private Vector3 rotAxis;
	public float rotationSpeed = 30f;
	public enum RotationType {Normal, PingPong};
	public RotationType rotationType;
	public enum Axis {X, Y, Z};
	public Axis rotationAxis = Axis.Y;
	
	public float pingPongAngle = 30f;
	float t = 0f;

	void Awake(){
		
		transform.localRotation = Quaternion.Euler (startRotation);

		// The axis is chosen once here, so changing rotationAxis later has no effect.
		switch (rotationAxis){
			case Axis.X :
				rotAxis = new Vector3(1f, 0f, 0f);
				break;
			case Axis.Y :
				rotAxis = new Vector3(0f, 1f, 0f);
				break;
			case Axis.Z :
				rotAxis = new Vector3(0f, 0f, 1f);
				break;
			default:
				break;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (rotationType == RotationType.Normal){
			if (rotation == Rotation.Global){
				transform.Rotate(rotAxis * rotationSpeed * Time.deltaTime, Space.World);
			} else {
				transform.Rotate(rotAxis * rotationSpeed * Time.deltaTime, Space.Self);
			}
		} else if (rotationType == RotationType.PingPong){
			// Here rotationSpeed sets the sweep rate, not degrees per second: at 30, t goes from 0
			// to 1 in one thirtieth of a second.
			t = Mathf.PingPong(Time.time * rotationSpeed, 1.0f);
			// Swings pingPongAngle degrees centred on startRotation.y; with y 70 and angle 30 it
			// moves between 55 and 85.
			transform.rotation = Quaternion.Slerp(Quaternion.Euler(new Vector3(startRotation.x,startRotation.y -(pingPongAngle / 2),startRotation.z)), Quaternion.Euler(new Vector3(startRotation.x,startRotation.y + (pingPongAngle / 2),startRotation.z)), t);
		}

	}
}
