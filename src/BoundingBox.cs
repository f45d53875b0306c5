using UnityEngine;

public class BoundingBox : MonoBehaviour {

	public bool _bIsSelected;

	/// <summary>
	/// Starts selected, so the gizmo draws even when the object is not selected in the editor.
	/// </summary>
	public BoundingBox () {
		_bIsSelected = true;
	}

	void OnDrawGizmos() {
		if (_bIsSelected == true) {
			OnDrawGizmosSelected();
		}
	}

	void OnDrawGizmosSelected() {
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(transform.position, 0.1f);
		// The box is the Collider's bounds, so it is drawn only where there is a Collider.
		if (transform.GetComponent<Collider>() != null) {
			Gizmos.DrawWireCube(transform.position, transform.GetComponent<Collider>().bounds.size);
		}
	}
}
