/*
 * Renders a second camera into a texture sized from the screen, can show that texture on a UI
 * RawImage, and can fade the image in. Start builds the texture and attaches it to the render
 * camera and the image. While the render camera is enabled, Update keeps it matched to the main
 * camera and reapplies the mip bias. BlurOut starts a coroutine that enables both and raises the
 * image's alpha to 1 over the given seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SetupRT : MonoBehaviour {

    public static SetupRT Instance;

    private RenderTexture rt;

    public int size = 512;
    public bool screenSize;
    public bool powerOfTwo;
    public FilterMode filter = FilterMode.Bilinear;
    public float mip;

    public Camera renderCamera;
    public Camera mainCamera;
    public bool updateRenderCamera;
    public RawImage rawImage;

    void Start()
    {
        Instance = this;
        // Height over width, so at 1920x1080 with size 512 the height is ceil(512 * 0.5625) = 288.
        float aspect = (float)Screen.height / (float)Screen.width;

        if(screenSize)
        {
            size = Screen.width;
        }

        int height = Mathf.CeilToInt(size * aspect);

        // This makes the texture square at size by size; size itself is not rounded to a power of
        // two.
        if(powerOfTwo)
        {
            height = size;
        }

        rt = new RenderTexture(size, height, 0, RenderTextureFormat.Default);
        rt.filterMode = filter;
        rt.name = "ScreenRT";
        renderCamera.targetTexture = rt;

        if(rawImage)
        {
            rawImage.texture = rt;
        }

        // Mipmaps are used only for the square texture, and mip is their bias.
        if(powerOfTwo)
        {
            rt.useMipMap = true;
            rt.mipMapBias = mip;
        }

        // Copying projection and field of view gives the texture the same framing as the main
        // camera.
        if(updateRenderCamera)
        {
            renderCamera.clearFlags = mainCamera.clearFlags;
            renderCamera.backgroundColor = mainCamera.backgroundColor;
            renderCamera.projectionMatrix = mainCamera.projectionMatrix;
            renderCamera.fieldOfView = mainCamera.fieldOfView;
        }

    }

    void Update()
    {
        // Nothing is synced while the render camera is off.
        if (!renderCamera.enabled)
            return;

        if (updateRenderCamera)
        {
            renderCamera.clearFlags = mainCamera.clearFlags;
            renderCamera.backgroundColor = mainCamera.backgroundColor;
            renderCamera.projectionMatrix = mainCamera.projectionMatrix;
            renderCamera.fieldOfView = mainCamera.fieldOfView;
        }

        if (powerOfTwo)
        {
            rt.mipMapBias = mip;
        }

    }

    void OnDestroy()
    {
        // Frees the texture made in Start when the scene unloads.
        Destroy(rt);
    }

    public void BlurOut(float time)
    {
        StartCoroutine(Blur(time));
    }

    IEnumerator Blur(float time)
    {
        if(!renderCamera.enabled)
        {
            renderCamera.enabled = true;
        }

        // The image is made transparent only when it was hidden; a visible image keeps its alpha
        // until the loop sets it.
        if(!rawImage.enabled)
        {
            rawImage.enabled = true;
            rawImage.color = new Color(rawImage.color.r, rawImage.color.g, rawImage.color.b, 0);

        }

        float initialTime = time;

        while(time > 0)
        {
            // Alpha rises linearly: for a 2 second fade, after 0.5 s it is 1 - 1.5 / 2 = 0.25.
            rawImage.color = new Color(rawImage.color.r, rawImage.color.g, rawImage.color.b, 1f - (time / initialTime));
            // Unscaled frame time counts real seconds, so slowing or pausing the game does not
            // lengthen or skip the fade.
            time -= Time.unscaledDeltaTime;
            yield return null;
        }

        // The loop stops once time drops to zero or below, before alpha reaches exactly 1, so it
        // is set here; a time of zero or less skips the loop and shows the image at once.
        rawImage.color = new Color(rawImage.color.r, rawImage.color.g, rawImage.color.b, 1);


    }

}
