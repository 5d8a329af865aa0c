/*
 * Runs clearMaterial over the attached camera's active render target after that camera renders,
 * for as long as Toggle has enabled it.
 */
using UnityEngine;

public class ClearCameraWithColor : MonoBehaviour {
    public Material clearMaterial;

    Camera myCamera;

    // Use this for initialization
    void Awake () {
        myCamera = GetComponent<Camera>();
	}

    private void OnDestroy()
    {
        Camera.onPostRender -= MyPostRender;
    }

    public void Toggle(bool _toggle)
    {
        if (_toggle)
        {
            Camera.onPostRender += MyPostRender;
        }
        else
        {
            Camera.onPostRender -= MyPostRender;
        }
    }
	
    public void MyPostRender(Camera cam)
    {
        // Camera.onPostRender fires for every camera, so only the camera found in Awake is
        // processed.
        if (cam == myCamera)
        {
            Graphics.Blit(cam.activeTexture, cam.activeTexture, clearMaterial);
        }
    }
}
