using UnityEngine;
using System;
using UnityEngine.Profiling;

/// <summary>
/// Helpers that bundles all the logic to instantiate and render the chest in the USW with correct pixels and scale
/// Use this script in any place which requires to render a chest with all its effects.
/// </summary>
public class RewardsWindowLoadAndRenderChestHelper : MonoBehaviour
{
    private readonly string RENDER_TO_TEXTURE_CONFIG = "REWARDS_WINDOW";

    public RenderTextureImage renderTextureImageForChest;

    public ChestController defaultChest;

    /// <summary>
    /// This method first scalates the element where its rendered to
    /// </summary>
    /// <param name="_chestPath">Path to the Prefab of the chest that will be rendered</param>
    /// <param name="_chestLoadedCallback">Optional callback called when the chest is already instantiated & rendered</param>
    public void Initialize(Action<ChestController> _chestLoadedCallback, string _chestPath = null)
    {
        //Annoyance handling: sometimes the pendingRewardWindow is closed because the user 
        //is clicking in his pending reward window to open it attached to an inapp purchase. 
        //Prevent that
        GFFUIFloat.NextClick = Time.unscaledTime + 0.5f;

        //Make it active before measurement
        renderTextureImageForChest.gameObject.SetActive(true);

        LoadChest(_chestPath, (ChestController _newChest) =>
        {
            //This code block obtains the exact pixels needed to map HUD pixels to render texture pixels
            var elementRectTransform = renderTextureImageForChest.GetComponent<RectTransform>();
            var elementSizeInPixels = ObjectRenderer.GetRectTransformSizeInPixels(CityHud.Instance.hudCamera, elementRectTransform);

            // The pixel size is truncated to int, so an element measuring 255.8 x 300.2 pixels
            // renders at 255 x 300.
            ObjectRenderer.Instance.OpenInstantiated(_newChest.gameObject, RENDER_TO_TEXTURE_CONFIG, (int)elementSizeInPixels.x, (int)elementSizeInPixels.y);
            //Do cleanup: disable the renderTextureImage because we don't use it more.
            renderTextureImageForChest.gameObject.SetActive(false);

            _chestLoadedCallback(_newChest);

        });
    }

    /// <summary>
    /// Closes the ObjectRenderer instance and all it contents.
    /// </summary>
    public void Close()
    {
        //Ensure that ObjectRenderer is destroyed before we clean up
        if (ObjectRenderer.Instance != null)
        {
            ObjectRenderer.Instance.Close();
        }
    }

    /// <summary>
    /// Loading is synchronous, so the callback runs before this method returns.
    /// </summary>
    void LoadChest(string _chestPath, Action<ChestController> _chestLoadedCallback)
    {
        ChestController newChest = null;

        // A null or empty path, or a path that does not load, falls back to defaultChest, so a
        // chest is always created.
        if (!string.IsNullOrEmpty(_chestPath))
        {
            ChestController chestRessource = Resources.Load<ChestController>(_chestPath);
            if (chestRessource != null)
            {
                newChest = Instantiate<ChestController>(chestRessource);
            }
        }

        if (newChest == null)
        {
            newChest = Instantiate<ChestController>(defaultChest);
        }

        _chestLoadedCallback(newChest);
    }
}
