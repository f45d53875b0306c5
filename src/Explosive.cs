/*
 * Detonates the object when a hit's relative speed is above a threshold: it spawns particles,
 * plays a sound, shakes the camera near the player, pushes nearby rigidbodies and may raise
 * "Ragdoll". The exploaded flag blocks repeat detonations. A coroutine clears that flag at frame
 * end, makes the body kinematic and hides the renderer. A later "RebuildLevel" event shows the
 * renderer again.
 */
using UnityEngine;
using System.Collections;

public class Explosive : MonoBehaviour {

	public Transform explosionParticles;
	public float detonateForce = 8f;
	public float explosionFalloff = 5f;
	public float explosionPower = 40f;
    public string sound = "Explosion";

	public bool ragdollOnPlayerMask;
	public LayerMask layerMask;
	public LayerMask ragdollLayerMask;

	bool exploaded;

	Renderer rend;
	Rigidbody rigid;




	void Awake () {
		
		rend = GetComponentInChildren<Renderer> ();
		rigid = GetComponent<Rigidbody> ();
	}
	

	void OnCollisionEnter(Collision col){
		if (exploaded)
			return;
		
		// With ragdollOnPlayerMask set, only colliders on layerMask layers can set it off.
		if (ragdollOnPlayerMask)
			if ((layerMask.value & 1 << col.gameObject.layer) == 0)
				return;
		
		float collisionForce = col.relativeVelocity.magnitude;
		
		// A hit from a non-kinematic body outside layerMask scales the speed by its mass clamped
		// to 0..1. For example, a body of mass 0.5 hitting at 20 m/s counts as 10, which is above
		// the default 8.
		if ((col.rigidbody != null) && (!col.rigidbody.isKinematic))
			if ((layerMask.value & 1 << col.gameObject.layer) == 0)
				collisionForce *= Mathf.Clamp01 (col.rigidbody.mass);
		
		if (collisionForce > detonateForce) {
			exploaded = true;
			StartCoroutine ("ExploadedReturn");
			Transform explosionObject = (Transform)Instantiate (explosionParticles, transform.position, Quaternion.identity);
            explosionObject.SetParent(transform.parent);
			
            SoundManager.Instance.PlaySfxAtPosition(sound, transform.position);
			Explosion ();
			// The object is parked far below the level instead of being destroyed, so it can be
			// shown again after a rebuild.
			transform.position = Vector3.up * -100f;
			
		}
		
	}

	void Explosion(){
		if (InGameController.Instance == null)
			return;
		
		float offsetDist = Vector3.Distance(transform.position, InGameController.Instance.pelvis.position);
		// Shake falls off linearly with distance: at 2 units it is (5 - 2) * 0.1 = 0.3, and at 5
		// units or more there is none.
		if (offsetDist < 5)
			CameraFollow.Instance.ExplosionShake ((5f - offsetDist) * .1f);
		
		if (ragdollOnPlayerMask)
			EventManager.TriggerEvent ("Ragdoll");
		
		Collider[] colliders = Physics.OverlapSphere(transform.position, explosionFalloff);
		
		foreach (Collider exColl in colliders) {
			
			if(!exColl)
				continue;
			
			Rigidbody exRigi = exColl.GetComponent<Rigidbody>();
			
			// Without ragdollOnPlayerMask, each collider in range on a layerMask layer raises
			// "Ragdoll", so one blast can raise it several times.
			if (!ragdollOnPlayerMask)
				if ((layerMask.value & 1 << exColl.gameObject.layer) > 0)
					EventManager.TriggerEvent ("Ragdoll");
			

            if (exRigi != null)
                if ((ragdollLayerMask.value & 1 << exColl.gameObject.layer) == 0) {
                    exRigi.velocity = Vector3.zero;
                    exRigi.AddExplosionForce(explosionPower, transform.position, explosionFalloff, 0.3f, ForceMode.Impulse);
                }
                else {
                    exRigi.velocity = Vector3.zero;
                    exRigi.AddExplosionForce(explosionPower / 10f, transform.position, explosionFalloff, 0.3f, ForceMode.Impulse);
                }

		}
	}
	
	/// <summary>
	/// Waits until frame end, so the other collision callbacks in this frame still see exploaded as
	/// true and return early.
	/// </summary>
	IEnumerator ExploadedReturn(){
		yield return new WaitForEndOfFrame ();
		exploaded = false;
		rigid.isKinematic = true;
		rend.enabled = false;
	}

	void OnEnable () {
		if (!this.enabled)
			return;
		
		EventManager.StartListening ("RebuildLevel", ResetExplosive);
	}
	void OnDisable () {
		EventManager.StopListening ("RebuildLevel", ResetExplosive);
	}

	void ResetExplosive(){
		rend.enabled = true;
	}



}
