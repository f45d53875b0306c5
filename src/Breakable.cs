/*
 * Makes an object breakable in one of two modes. In impact mode, OnCollisionEnter scales relative
 * speed by the other body's mass, capped at 1. Below half of breakForce nothing happens, from half
 * up to breakForce it cracks once, and above that it breaks. In timed mode, the first qualifying
 * contact starts the WaitTime countdown, which calls Break at zero; "ToggleGravity" pauses and
 * resumes it through Freeze, and "RebuildLevel" restores material, timer and flags via
 * ResetBreakable. Break spawns mesh-shaped particles and an optional broken prefab, moves the
 * object away and deactivates it a frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Breakable : MonoBehaviour 
{

    public Material breakableMaterial;
    public Material timeBreakableMaterial;

    public Material crackedMaterial;
    public Material timeBreakMaterial;

    public string crackSound = "GlassCrack";
    public string breakSound = "GlassBreak";

    public Transform brokenObjectPrefab;
    public Vector3 brokenObjectRotationFix = new Vector3(90, 0, 0);
    public bool keepVelocity;
    public float breakForce = 10f;

    public Transform particles;

    public bool breakOnTime;
    public float timeToBreak;

    /// <summary>
    /// Seconds left on the timed countdown; WaitTime writes it every frame so a paused countdown
    /// resumes where it stopped.
    /// </summary>
    private float timeLeft;
    private bool isTimerSet;
    private bool isCracked;

    public LayerMask layerMask;

    private Mesh mesh;
    private Renderer rend;
    private Rigidbody rigid;
    private Collider[] colliders;

    /// <summary>
    /// The current countdown enumerator, kept so ResetBreakable and Freeze can stop that exact
    /// instance.
    /// </summary>
    IEnumerator coroutine;

    void Awake () 
    {
        mesh = GetComponent<MeshFilter>().mesh;
        rend = GetComponent<Renderer>();
        rigid = GetComponent<Rigidbody>();
        colliders = GetComponentsInChildren<Collider>();
    }

    void Start()
    {
        timeLeft = timeToBreak;
        // An unstarted enumerator that only gives coroutine a value before any contact;
        // OnCollisionEnter and Freeze build a fresh one before starting it.
        coroutine = WaitTime(timeLeft);
    }

    /// <summary>
    /// Counts wait down by frame time, mirroring it into timeLeft, then breaks the object; e.g.
    /// wait 2 at 60 fps takes about 120 frames. isTimerSet is set first so later contacts cannot
    /// start a second countdown.
    /// </summary>
    IEnumerator WaitTime(float wait)
    {
        isTimerSet = true;

        while (wait > 0)
        {
            wait -= Time.deltaTime;
            timeLeft = wait;

            yield return null;
        }

        Break();
    }

    void OnCollisionEnter(Collision col)
    {
        // Contacts are ignored while the component is disabled, while the editor is not testing
        // gravity, or while play is frozen.
        if (!this.enabled || (InGameController.Instance.gameState == InGameController.GameState.Editor && !LevelEditor.Instance.testingGravity) || (InGameController.Instance.gameState == InGameController.GameState.Game && InGameController.Instance.freezed))
        {
            return;
        }

        if (breakOnTime)
        {
            // Only non-trigger colliders on layers in layerMask start the countdown.
            if ((~layerMask.value & (1 << col.gameObject.layer)) > 0 || col.collider.isTrigger)
            {
                return;
            }

            // isTimerSet is cleared only by ResetBreakable, so a running or finished countdown is
            // not restarted by later contacts.
            if (isTimerSet)
            {
                return;
            }

            rend.sharedMaterial = timeBreakMaterial;
            SoundManager.Instance.PlaySfxAtPosition(crackSound, transform.position);

            // Starts from timeLeft, which equals timeToBreak after Start or ResetBreakable.
            coroutine = WaitTime(timeLeft);
            StartCoroutine(coroutine);
            return;
        }

        // Example with breakForce 10: a 7 m/s hit from a 0.5 kg body gives 3.5, under 5, so it is
        // ignored; from a 2 kg body the factor clamps to 1, giving 7, which cracks.
        float totalimpact = col.relativeVelocity.magnitude;

        if (col.rigidbody != null && !col.rigidbody.isKinematic)
        {
            // Static or kinematic bodies count at full speed; only dynamic bodies lighter than 1
            // reduce the impact.
            totalimpact *= Mathf.Clamp01(col.rigidbody.mass);
        }

        if (totalimpact < (breakForce / 2f))
        {
            return;
        }

        if (totalimpact > breakForce)
        {
            Break();
        }
        else
        {
            // The crack material and sound are applied once; a second mid-range hit does not break
            // the object.
            if (!isCracked)
            {
                rend.sharedMaterial = crackedMaterial;
                SoundManager.Instance.PlaySfxAtPosition(crackSound, transform.position);
                isCracked = true;
            }
        }
    }

    void Break()
    {
        // The particles become siblings of this object rather than children, so deactivating it
        // does not hide them.
        Transform pt = Instantiate(particles, transform.position, transform.rotation) as Transform;
        pt.SetParent(transform.parent);
        pt.localScale = transform.localScale;

        ParticleSystem ps = pt.gameObject.GetComponent<ParticleSystem>();

        var shape = ps.shape;
        shape.enabled = true;
        shape.shapeType = ParticleSystemShapeType.Mesh;
        // Emitting from this object's mesh makes the debris take its shape.
        shape.mesh = mesh;

        if (keepVelocity)
        {
            float mag = rigid.velocity.magnitude;
            // Start speed scales with the object's current speed; at rest the magnitude is 0, so
            // start speed becomes 0.
            ps.startSpeed *= mag;
        }

        // Particle count scales with the mesh bounds diagonal truncated to int; a diagonal under 1
        // makes it 0.
        ps.maxParticles *= (int)mesh.bounds.size.magnitude;
        ps.Play();
        SoundManager.Instance.PlaySfxAtPosition(breakSound, transform.position);

        if (brokenObjectPrefab)
        {
            Quaternion rot = transform.rotation;
            // The fix rotation is applied in local space after the object's rotation; the default
            // turns 90 degrees about x.
            rot *= Quaternion.Euler(brokenObjectRotationFix);

            Transform bo = Instantiate(brokenObjectPrefab, transform.position, rot) as Transform;
            if (keepVelocity)
            {
                // Each direct child of the broken prefab gets this object's velocity, so each one
                // is expected to have a Rigidbody.
                foreach (Transform t in bo)
                {
                    t.GetComponent<Rigidbody>().velocity = rigid.velocity;
                }
            }
            bo.parent = transform.parent;
        }

        // The object is moved far below the level at once and deactivated one frame later by
        // Deactivate.
        transform.position = Vector3.up * -100f;
        StartCoroutine("Deactivate");

        // Restores material, timer and flags for when the object is reactivated, and stops the
        // countdown coroutine.
        ResetBreakable();
    }
    /// <summary>
    /// Sets the mode and returns its idle material for the caller to apply; rend itself is not
    /// changed here.
    /// </summary>
    public Material SetBreakableType(bool timeBreakable)
    {
        if (timeBreakable)
        {
            breakOnTime = true;
            return timeBreakableMaterial;
        }
        else
        {
            breakOnTime = false;
            return breakableMaterial;
        }
    }

    /// <summary>
    /// Flips the mode and returns the matching idle material, as SetBreakableType does.
    /// </summary>
    public Material SwitchBreakableType()
    {
        if(!breakOnTime)
        {
            breakOnTime = true;
            return timeBreakableMaterial;
        }
        else
        {
            breakOnTime = false;
            return breakableMaterial;
        }      
    }

    void OnEnable()
    {
        if (!this.enabled) return;

        // While this component is enabled, crack and break sounds replace OnImpactSound, which
        // OnDisable turns back on.
        if (GetComponent<OnImpactSound>() != null)
        {
            GetComponent<OnImpactSound>().enabled = false;
        }

        if (rend == null)
        {
            rend = GetComponent<Renderer>();
        }

        EventManager.StartListening("RebuildLevel", ResetBreakable);
        EventManager.StartListening("ToggleGravity", Freeze);
    }

    void OnDisable()
    {
        if(GetComponent<OnImpactSound>() != null)
        {
            GetComponent<OnImpactSound>().enabled = true;
        }

        EventManager.StopListening("RebuildLevel", ResetBreakable);
        EventManager.StopListening("ToggleGravity", Freeze);
    }

    public void ResetBreakable()
    {
        if (rend == null)
        {
            rend = GetComponent<Renderer>();
        }

        // The idle material follows the current mode.
        rend.sharedMaterial = breakOnTime ? timeBreakableMaterial : breakableMaterial;

        timeLeft = timeToBreak;
        isTimerSet = false;
        isCracked = false;

        // Re-enables every collider found in Awake, including those on children.
        foreach(Collider col in colliders)
        {
            col.enabled = true;
        }

        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
    }

    IEnumerator Deactivate()
    {
        yield return null;

        gameObject.SetActive(false);
    }

    public void Freeze()
    {
        // Only a countdown that has already started reacts, and only during play: unfreezing
        // builds a new enumerator from timeLeft, and freezing stops the current one.
        if (isTimerSet && InGameController.Instance.gameState == InGameController.GameState.Game)
        {
            if (!InGameController.Instance.freezed)
            {
                coroutine = WaitTime(timeLeft);
                StartCoroutine(coroutine);
            }
            else
            {
                StopCoroutine(coroutine);
            }
        }
    }
}
