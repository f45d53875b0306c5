/*
 * Collects the bones that report a break, plays one hit sound per break and hands each broken limb
 * back from IK to physics. The first break after a reset also triggers the in-game broken-bones
 * message. FixBones restores every collected bone and re-arms that message.
 */
using UnityEngine;
using System.Collections.Generic;

public class BreakableBones : MonoBehaviour {

	public List<string> hitSounds = new List<string>();
 
	public float hitMax = 20f;
	public float hitMin = 3f;
	public float volumeMax = 0.9f;
	public float volumeMin = 0.4f;
	public bool randomizeVolume = true;
	public float pitchMax = 1.2f;
	public float pitchMin = 0.8f;
	public bool randomizePitch = true;
	public string sound;
 
	public List<BreakableBone> brokenBones = new List<BreakableBone> ();

	private ConfigurableJointIK[] configurableJointIKs;

	private bool broken = false;
	
	void Start () {
		// Filled once in Start, so BreakBone relies on Start having run first.
		configurableJointIKs = GetComponentsInChildren<ConfigurableJointIK>();
	}

	public void BreakBone (float force, Transform brokenObject, BreakableBone breakableBone) {

		brokenBones.Add(breakableBone);

		// Matching is by object name, and only the first IK component whose root or mid name
		// matches is disabled. That component's OnDisable frees its joint motions.
		foreach(ConfigurableJointIK joinIK in configurableJointIKs){
			if(joinIK.root.name == brokenObject.name || joinIK.mid.name == brokenObject.name){
				joinIK.enabled = false;
				break;
			}
		}
		
		float volume = 1f;
		// The force is clamped to [hitMin, hitMax] and divided by hitMax. With the defaults, a
		// force of 10 gives 10 / 20 = 0.5, and a random factor in [0.4, 0.9] then gives a volume
		// between 0.2 and 0.45.
		volume = Mathf.Clamp(force, hitMin, hitMax) / hitMax;
		
		float pitch = 1f;
		if(randomizeVolume){
			volume *= Random.Range(volumeMin, volumeMax);
		}
		if(randomizePitch){
			pitch = Random.Range(pitchMin, pitchMax);
		}
		
		// A random entry from hitSounds takes priority, and the single sound field is used only
		// when the list is empty.
		if(hitSounds.Count > 0){
			int randID = Random.Range(0, hitSounds.Count);
			SoundManager.Instance.PlaySfxAtPosition(hitSounds[randID], Vector3.zero, brokenObject, true, volume, false, 0f, pitch, true, 1f);
		} else if(sound.Length > 0){
			SoundManager.Instance.PlaySfxAtPosition(sound, Vector3.zero, brokenObject, true, volume, false, 0f, pitch, true, 1f);
		}

		if (broken == false) {
			broken = true;
			InGameController.Instance.BrokenBonesMessage();
		}
	}

	public void FixBones () {
		foreach(BreakableBone bone in brokenBones){
			bone.FixBone();
		}
		brokenBones.Clear();
		broken = false;
	}
}
