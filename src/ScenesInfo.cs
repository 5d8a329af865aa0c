using UnityEngine;

/// <summary>
/// This class defines the scenes that a player can visit. In each scene definition we add informartion about the scene from an in-game point of view. 
/// </summary>
public class ScenesInfo : MonoBehaviour
{
    /// <summary>
    /// Single instance of the object.
    /// </summary>
    public static ScenesInfo Instance { get; private set; }

    /// <summary>
    /// Set of player accessible scenes. Since this object is created only in the main scene this array will be only defined for this one.
    /// </summary>
    public Scene[] scenes;

    #region SinglentonMethods

    /// <summary>
    /// Store the instance.
    /// </summary>
    void Awake()
    {
        // The last ScenesInfo to wake becomes the instance; there is no duplicate check.
        Instance = this;
    }

    void OnDestroy()
    {
        // Cleared on destroy, so Instance is null outside scenes that contain this object.
        Instance = null;
    }

    #endregion

    /// <summary>
    /// Tries to retrieve the information.
    /// </summary>
    /// <param name="_sceneName">Scene of which we want the info.</param>
    /// <returns>Filled object if found, null otherwise.</returns>
    public Scene GetSceneInfo(string _sceneName)
    {
        // Returns the first entry with a matching name, or null when none matches or the name
        // differs in case.
        var result = null as Scene;

        foreach (var sceneInfo in scenes)
        {
            if (sceneInfo.sceneName == _sceneName)
            {
                result = sceneInfo;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Scene information.
    /// </summary>
    /// <remarks>Each scene should need sprite, scene name, etc. Basically "how I want that this scene appears in the UI".</remarks>
    [System.Serializable]
    public class Scene
    {
        /// <summary>
        /// Name of the scene?.
        /// </summary>
        public string sceneName;

        /// <summary>
        /// Image of the scene.
        /// </summary>
        public Sprite sceneSprite;
    }

}
