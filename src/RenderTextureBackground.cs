/*
 * Gives a window a frozen, blurred picture of the scene behind it as its background. The first
 * window renders the main camera once into a small shared render texture with the blur effect on,
 * then turns the camera and blur off at the end of that frame. Later windows can pass that texture
 * back in to reuse it, and without a main camera a translucent black overlay is used instead.
 * DisableRenderTexture turns the camera back on and detaches the texture, but only if this code
 * attached it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class RenderTextureBackground : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances. It becomes false once a main camera with no target texture is seen,
    /// and DisableRenderTexture then detaches the texture again. Nothing here sets it back to true.
    /// </summary>
    public static bool mainCameraHasRT = true;

    /// <summary>
    /// Created or adopted once and kept in a static field, so every window shows the same texture.
    /// </summary>
    public static RenderTexture screenRT;
    public RawImage imageRT;

    private Camera mainCamera;

    public void WindowOpened(Texture _recycledTexture)
    {
        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }

        if (mainCamera != null && _recycledTexture == null)
        {
            if (mainCamera.targetTexture == null)
            {
                mainCameraHasRT = false;
            }

            if (screenRT == null)
            {
                if (mainCameraHasRT == false)
                {
                    // One fifth of screen size, which lowers cost and adds softness. A 1920x1080
                    // screen gives a 384x216 texture with a 16-bit depth buffer.
                    screenRT = new RenderTexture(Mathf.RoundToInt(Screen.width * 0.2f), Mathf.RoundToInt(Screen.height * 0.2f), 16, RenderTextureFormat.ARGB32);
                    screenRT.name = "RenderTextureBackground";
                    screenRT.useMipMap = false;
                    screenRT.anisoLevel = 0;
                    screenRT.wrapMode = TextureWrapMode.Clamp;
                    screenRT.filterMode = FilterMode.Bilinear;

                    mainCamera.targetTexture = screenRT;
                }
                else
                {
                    screenRT = mainCamera.targetTexture;
                }
            }

            if (mainCamera != null && mainCamera.GetComponent<BlurOptimized>() != null)
            {
                mainCamera.GetComponent<BlurOptimized>().enabled = true;
            }

            this.imageRT.texture = screenRT;

            // Renders one frame with blur into the texture, then stops the camera so the
            // background stays fixed while the window is open.
            StartCoroutine(DelayedCameraDisable());
            this.imageRT.color = new Color(1, 1, 1, 1f);
        }
        else if (_recycledTexture != null)
        {
            this.imageRT.texture = _recycledTexture;
            this.imageRT.color = new Color(1, 1, 1, 1f);
        }
        else
        {
            // No camera found: a half-transparent black tint with no material is shown instead of
            // a scene image.
            this.imageRT.color = new Color(0, 0, 0, 0.5f);
            this.imageRT.material = null;
        }
    }

    /// <summary>
    /// Undoes WindowOpened: the camera runs again and blur is off. The camera's target is cleared
    /// only when the texture was created here. Stopping coroutines cancels a camera shutdown that
    /// may still be waiting for the frame end.
    /// </summary>
    public void DisableRenderTexture()
    {
        if (mainCamera != null)
        {
            mainCamera.enabled = true;
            if (mainCamera.GetComponent<BlurOptimized>() != null)
            {
                mainCamera.GetComponent<BlurOptimized>().enabled = false;
            }
    
            if (mainCameraHasRT == false)
            {
                mainCamera.targetTexture = null;
            }
        }

        StopAllCoroutines();
    }

    /// <summary>
    /// Forces one render into the texture right away. The camera and blur are turned off only after
    /// the frame ends, and only when a BlurOptimized component exists; otherwise the camera keeps
    /// running.
    /// </summary>
    IEnumerator DelayedCameraDisable()
    {
        mainCamera.targetTexture = screenRT;
        mainCamera.Render();
        yield return new WaitForEndOfFrame();

        if (mainCamera != null && mainCamera.GetComponent<BlurOptimized>() != null)
        {
            mainCamera.enabled = false;
            mainCamera.GetComponent<BlurOptimized>().enabled = false;
        }
    }
}
