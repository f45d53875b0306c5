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
		// Checks for a Renderer but reads the Collider bounds, so it needs both components.
		if (transform.GetComponent<Renderer>() != null) {
			Gizmos.DrawWireCube(transform.position, transform.GetComponent<Collider>().bounds.size);
		}
	}
}
