/*
 * Pins a rigidbody to its starting coordinates on chosen axes and removes chosen rotation
 * components each physics step. It also turns a set of child transforms around Y in quarter-turn
 * steps. FixedUpdate skips a sleeping or nearly still body, so the locks are only written while it
 * moves. RotateY cancels a running turn, snaps the children to that turn's target, and starts
 * SmoothRotateY toward the next 90 degrees. SetYRotation sets the angle at once. addRotation and
 * lastYAngle carry the current angle and the target between these calls.
 */
using UnityEngine;
using System.Collections;

public class FreezeConstraints : MonoBehaviour {
	public bool xPosition = true;
	public bool yPosition = false;
    public bool zPosition = false;
    private Vector3 startPos;

    public bool xRotation = false;
    public bool yRotation = false;
    public bool zRotation = false;

    public Transform[] rotateChildren;

    private Rigidbody rigid;

    private IEnumerator rotateYCoroutine;

    Quaternion deltaRotation;

    public Vector3 addRotation;


    private float lastYAngle = 0;

    void Start()
    {
        // The world position recorded here is what the locked axes return to.
        startPos = this.transform.position;
        rigid = GetComponent<Rigidbody>();
    }
	
	void FixedUpdate ()
    {
        // A body under 0.01 in both linear and angular speed is left untouched this step.
        if(rigid.IsSleeping() || (rigid.velocity.magnitude < 0.01f && rigid.angularVelocity.magnitude < 0.01f))
        {
            return;
        }

        // Each axis is locked on its own, and with the defaults only x is held at startPos.x.
        if (xPosition)
        {
            rigid.position = new Vector3(startPos.x, rigid.position.y, rigid.position.z);
        }
        if(yPosition)
        {
            rigid.position = new Vector3(rigid.position.x, startPos.y, rigid.position.z);
        }
        if(zPosition)
        {
            rigid.position = new Vector3(rigid.position.x, rigid.position.y, startPos.z);
        }

        deltaRotation = rigid.rotation;
        if (xRotation)
        {
            // The x lock zeroes the raw quaternion x component, not an Euler angle.
            deltaRotation = new Quaternion(0, deltaRotation.y, deltaRotation.z, deltaRotation.w);
        }
        if(yRotation)
        {
            // The y and z locks rebuild the rotation from Euler angles with that angle set to 0.
            deltaRotation = Quaternion.Euler(deltaRotation.eulerAngles.x, 0, deltaRotation.eulerAngles.z);
        }
        if (zRotation)
        {
            deltaRotation = Quaternion.Euler(deltaRotation.eulerAngles.x, deltaRotation.eulerAngles.y, 0);
        }

        rigid.rotation = deltaRotation;

    }

    public void SetYRotation(float angle)
    {
        // Only y changes, and x and z of addRotation are kept.
        addRotation = new Vector3(addRotation.x, angle, addRotation.z);

        foreach (var child in rotateChildren)
        {
            child.localRotation = Quaternion.Euler(addRotation);
        }
    }

    public float RotateY()
    {
        // A turn still in progress is stopped and its target applied at once, so rapid calls never
        // lose a quarter turn.
        if(rotateYCoroutine != null)
        {
            StopCoroutine(rotateYCoroutine);
            addRotation = new Vector3(addRotation.x, lastYAngle, addRotation.z);
            foreach (var child in rotateChildren)
            {
                child.rotation = Quaternion.Euler(addRotation);
            }
        }

        // Wraps before adding 90. If y was 270, the target is 360. On the next call y wraps to 0,
        // so the target is 90 rather than 450.
        if(addRotation.y >= 360)
        {
            addRotation.y = 0f;
        }

        // The new target is both stored for SmoothRotateY and returned to the caller.
        lastYAngle = addRotation.y + 90f;

        rotateYCoroutine = SmoothRotateY(0.5f);
        StartCoroutine(rotateYCoroutine);

        return lastYAngle;
    }

    IEnumerator SmoothRotateY(float rotTime)
    {
        float StartTime = Time.time;
        float EndTime = StartTime + rotTime;

        Vector3 target = new Vector3(addRotation.x, lastYAngle, addRotation.z);

        // The loop ends once rotTime has passed, 0.5 s from RotateY, without a final assignment of
        // target.
        while (Time.time < EndTime)
        {
            float timeProgressed = (Time.time - StartTime) / rotTime;
            // Interpolates from the current value rather than from the start, so each frame covers
            // the fraction timeProgressed of the remaining distance.
            addRotation = Vector3.Slerp(addRotation, target, timeProgressed);

            foreach(var child in rotateChildren)
            {
                child.localRotation = Quaternion.Euler(addRotation);
            }

            yield return null;
        }
        // Wraps a finished 360 back to 0 so later targets stay below 450.
        if(addRotation.y >= 360)
        {
            addRotation.y = 0f;
        }
    }
}
