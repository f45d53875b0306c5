/*
 * Runs an animated logo intro. Start places the fade, shadow, overload plane, brain triangles and
 * background just past the camera's near clip plane, and scales three of them to the view. Update
 * pushes modifier into the material every frame. Animation events call LogoDelay to pause the
 * Animator for the time given to SetDelay and to trigger the overload and chips sounds.
 * CallFunction forwards to a named method on another object.
 */
using UnityEngine;
using System.Collections;

public class Logo : MonoBehaviour {

    public Material material;

    public Transform fade;
    public Transform shadow;
    public Transform brainTriangles;
    public Transform overloadPlane;
    public Transform background;

    public AudioSource overloadASource;
    public AudioSource chipsASource;

    Animator logoAnimator;
    float logoDelay = 0;

    public GameObject targetCall;
    public string functionCall;

    [Range(0.0f, 1.0f)]
    public float modifier = 1f;

    void Start()
    {
        logoAnimator = GetComponent<Animator>();
        
        //Set position
        float shadowZ = Camera.main.nearClipPlane + 0.02f;
        shadow.position = Camera.main.transform.position + Camera.main.transform.forward * shadowZ;

        float fadeZ = Camera.main.nearClipPlane + 0.01f;
        fade.position = Camera.main.transform.position + Camera.main.transform.forward * fadeZ;

        float backgroundZ = Camera.main.nearClipPlane + 0.04f;
        background.position = Camera.main.transform.position + Camera.main.transform.forward * backgroundZ;

        float brainZ = Camera.main.nearClipPlane + 0.03f;
        brainTriangles.position = Camera.main.transform.position + Camera.main.transform.forward * brainZ;

        float overloadPlaneZ = Camera.main.nearClipPlane + 0.025f;
        overloadPlane.position = Camera.main.transform.position + Camera.main.transform.forward * overloadPlaneZ;

        // For an orthographic camera the view height is 2 times orthographicSize. Each quad gets x
        // equal to that height and y equal to the height times aspect, e.g. size 5, aspect 2 gives
        // (10, 20, 1).
        if (Camera.main.orthographic)
        {
            shadow.localScale = new Vector3(Camera.main.orthographicSize * 2, Camera.main.orthographicSize * 2 * Camera.main.aspect, 1f);
            fade.localScale = new Vector3(Camera.main.orthographicSize * 2, Camera.main.orthographicSize * 2 * Camera.main.aspect, 1f);
            background.localScale = new Vector3(Camera.main.orthographicSize * 2, Camera.main.orthographicSize * 2 * Camera.main.aspect, 1f);
        }
        else
        {
            // Perspective view height at distance d is 2·d·tan(fov/2); with fov 60 and near plane
            // 0.3, the shadow at d 0.32 gets height about 0.37.
            float height = Mathf.Tan(Camera.main.fieldOfView * Mathf.Deg2Rad * 0.5f) * shadowZ * 2;
            shadow.localScale = new Vector3(height, height * Camera.main.aspect, 1f);

            float height2 = Mathf.Tan(Camera.main.fieldOfView * Mathf.Deg2Rad * 0.5f) * fadeZ * 2;
            fade.localScale = new Vector3(height2, height2 * Camera.main.aspect, 1f);

            float height3 = Mathf.Tan(Camera.main.fieldOfView * Mathf.Deg2Rad * 0.5f) * backgroundZ * 2;
            background.localScale = new Vector3(height3, height3 * Camera.main.aspect, 1f);
        }
    }

    /// <summary>
    /// Repeats Start's shadow placement on its own, for when the camera has changed since Start.
    /// </summary>
    public void SetShadow()
    {
        //Set position
        float shadowZ = Camera.main.nearClipPlane + 0.02f;
        shadow.position = Camera.main.transform.position + Camera.main.transform.forward * shadowZ;

        if (Camera.main.orthographic)
        {
            shadow.localScale = new Vector3(Camera.main.orthographicSize * 2, Camera.main.orthographicSize * 2 * Camera.main.aspect, 1f);
        }
        else
        {
            float height = Mathf.Tan(Camera.main.fieldOfView * Mathf.Deg2Rad * 0.5f) * shadowZ * 2;
            shadow.localScale = new Vector3(height, height * Camera.main.aspect, 1f);
        }
    }
        
    void Update()
    {
        // Set every frame so an animated modifier value reaches the shader property _Mod.
        material.SetFloat("_Mod", modifier);
    }

    // Import this function if you need to call a script from an UI Button 
    public void CallFunction()
    {
        // Does nothing when there is no target or the method name is empty.
        if (targetCall == null || functionCall.Length == 0) { return; }

        targetCall.SendMessage(functionCall);
    }

    public void SetDelay(float newDelay)
    {
        logoDelay = newDelay;
    }

    //Call this function in the animation to synchronize overload / glitch visual and sound effect
    public void LogoDelay()
    {
        // Speed 0 freezes the Animator in place. The Delay coroutine sets it back to 1 after
        // logoDelay seconds, which is 0 unless SetDelay was called.
        logoAnimator.speed = 0;
        StartCoroutine(Delay(logoDelay));
    }

    IEnumerator Delay(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        logoAnimator.speed = 1;
    }

    public void PlayOverloadSound()
    {
        overloadASource.Play();
    }

    public void PlayChipsSound()
    {
        chipsASource.Play();
    }
}
