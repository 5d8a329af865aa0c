using UnityEngine;
using ZalvaLor.Nova;
using Bravo;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
 
 
[RequireComponent(typeof(Camera))]

public class ThumbnailManager : MonoBehaviour
{
    private static ThumbnailManager instance;

    /// <summary>
    /// Instance Camera
    /// </summary>
    public Camera Cam { get; private set; }

    public ThumbnailsCache CacheSystem { get; private set; }

    /// <summary>
    /// Get HUD UI Camera
    /// </summary>
    public Camera hudCamera { get; private set; }
    
    /// <summary>
    /// Number of Snapshots required before Unity collects unused assets.
    /// </summary>
    public int snapshotsBeforeCollectGarbage = 10;

    /// <summary>
    /// Number of frames to wait before taking a snapshot since resquested.
    /// </summary>
    public int framesToWaitBeforeTakingSnapshot = 3;

    /// <summary>
    /// Show debug logs
    /// </summary>
    public bool showLog;

    /// <summary>
    /// Ambient Color to be used in snapshots
    /// </summary>
    public Color ambientColor;

    /// <summary>
    /// ThumbnailsDictionary instances, access by ID
    /// </summary>
    private Dictionary<string, Texture> texturesDict = new Dictionary<string, Texture>();

    private Dictionary<string, int> instancesCount = new Dictionary<string, int>();

    private int snapshots = 0;

    /// <summary>
    /// Shared RT between thumbnails
    /// </summary>
    private RenderTexture sharedRt = null;

    private float m_nextUnload;
    private bool m_unloadAssets;
    private bool m_autoUnloadUnusedAssets;

    private static readonly int MAX_TEXURE_SIZE_2000MB = 1500;
    private static readonly int MAX_TEXURE_SIZE_1000MB = 1024;
    private static readonly int MAX_TEXURE_SIZE_512MB = 512;

    // Properties
    public static ThumbnailManager Instance
    {
        get
        {
            #region Check if instance already exists
            if (instance == null)
                instance = FindObjectOfType<ThumbnailManager>();
            #endregion Check if instance already exists
            
            return instance;
        }
    }

    #region Unity Functions

    protected virtual void Awake()
    {
        #region Check if instance already exists
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }
        instance = this;
        #endregion Check if instance already exists

        // References
        this.Cam = GetComponent<Camera>();
        this.Cam.enabled = false;
        this.CacheSystem = GetComponent<ThumbnailsCache>();

        m_autoUnloadUnusedAssets = true;
    }

    public void Initialize()
    {
        GameObject _hudCamera = GameObject.FindGameObjectWithTag("HudCamera");
        if (_hudCamera != null)
        {
            this.hudCamera = _hudCamera.GetComponent<Canvas>().worldCamera;
        }
    }

    private void OnDestroy()
    {
        instance = null;
        ThumbnailConfig.CleanListeners();
    }

    #endregion Unity Functions


#region Properties
#endregion Properties
 
#region Events
#endregion Events
 
#region Public functions

    public Texture TakeSnapshot(string _id, GameObject _go, int _width, int _height, bool _useShared)
    {
        // Control Max Texture size
        int systemMemory = SystemInfo.systemMemorySize;

        int maxTextureSize;
        if (systemMemory > 1500)
        {
            maxTextureSize = MAX_TEXURE_SIZE_2000MB;
        }
        else if (systemMemory > 750)
        {
            maxTextureSize = MAX_TEXURE_SIZE_1000MB;
        }
        else
        {
            maxTextureSize = MAX_TEXURE_SIZE_512MB;
        }

        // More height than width, we want to adapt width
        float aspectRatio = (float)_height/(float)_width;
        if (_width > maxTextureSize)
        {
            _width = maxTextureSize;
            
            // Modify height to fit aspect ratio
            _height = Mathf.RoundToInt(aspectRatio * maxTextureSize);
        }

        // More width than height, we want to adapt height
        if (_height > maxTextureSize)
        {
            _height = maxTextureSize;
            
            // Modify width to fit aspect ratio
            _width = Mathf.RoundToInt(maxTextureSize/aspectRatio);
        }

        // Check if element is already on the dictionary
        if (texturesDict.ContainsKey(_id))
        {
            // Free layer renderers from the passed GameObject
            Destroy(_go);

            Texture _texture = texturesDict[_id];
            NewSnapshot(_texture);
            return _texture;
        }

        // First, disable lightProbes
        var _transforms = _go.GetComponentsInChildren<Transform>(true);
        foreach (var _tr in _transforms)
        {
            var _renderer = _tr.GetComponent<Renderer>();
            if (_renderer != null)
            {
                _renderer.lightProbeUsage = LightProbeUsage.Off;
            }
        }

        // First, change GO layer and that of it direct childrens (in order to be NGUI UITextures)
        _go.transform.MoveToLayer(this.gameObject.layer);

        // Disable all Childs of Thumbnail Manager (except snapshot GO, lights and ReflectionProbes)
        for (int i = 0; i < this.transform.childCount; i++)
        {
            GameObject _child = this.transform.GetChild(i).gameObject;
            if (_child != _go && _child.GetComponent<Light>() == null && _child.GetComponent<ReflectionProbe>() == null)
            {
                _child.SetActive(false);
            }
        }

        // Then, enable the object that will be rendered
        _go.gameObject.SetActive(true);

        RenderTextureFormat rtFormat = RenderTextureFormat.ARGB32;

        // Fix Alpha problem in Mobile Devices
        #if UNITY_ANDROID || UNITY_IOS || UNITY_IPHONE
        {
            rtFormat = Blackboard.androidAlphaRTFormat;
        }
#endif

        RenderTexture _rt = null;
        if (_useShared) _rt = sharedRt;
        if (_rt == null)
        {
            _rt = new RenderTexture(_width, _height, 16, rtFormat);
            if (_useShared) sharedRt = _rt;
        }

        // Render the Scene
        this.Cam.targetTexture = _rt;

        // GET COLORS
        var _ambMode = RenderSettings.ambientMode;
        RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
        var _ambColor = RenderSettings.ambientSkyColor;

        // Modify colors
        RenderSettings.ambientSkyColor = ambientColor;

        // RENDER
        this.Cam.Render();

        // RECOVER COLORS
        RenderSettings.ambientSkyColor = _ambColor;
        RenderSettings.ambientMode = _ambMode;

        _go.SetActive(false);
        Destroy(_go);

        // New snapshot
        this.Cam.targetTexture.name = _id;
        NewSnapshot(this.Cam.targetTexture);

        // Clean Camera Texture after rendering
        this.Cam.targetTexture = null;

        return texturesDict[_id];
    }

    /// <summary>
    /// Remove Texture reference. If texture has been used multiple times, then force flag should be enabled (otherwise, 
    /// the texture will not be removed until the last instance is removed to avoid misusing)
    /// </summary>
    /// <param name="_texture"></param>
    /// <param name="_force"></param>
    public void RemoveSnapshot(Texture _texture, bool _force = false)
    {
        if (_texture == null) return;
        
        Cam.targetTexture = null;

        string _ref = _texture.name;
        if (texturesDict.ContainsKey(_ref))
        {
            instancesCount[_ref]--;
            
            if (instancesCount[_ref] == 0 || _force)
            {
                Log("ID " + _ref + " removed");
                RenderTexture rt = (RenderTexture)_texture;
                if(rt != sharedRt) Destroy(texturesDict[_ref]);
                instancesCount.Remove(_ref);
                texturesDict.Remove(_ref);
            }
        }
    }

#endregion Public functions
 
#region Protected functions
#endregion Protected functions
 
#region Private functions

    private void NewSnapshot(Texture _texture)
    {
        if (!instancesCount.ContainsKey(_texture.name))
        {
            texturesDict.Add(_texture.name, _texture);
            instancesCount.Add(_texture.name, 1);
            Log("NEW ID " + _texture.name + " instances: " + instancesCount[_texture.name]);
        }
        else
        {
            instancesCount[_texture.name]++;
            Log("Existing ID " + _texture.name + " instances: " + instancesCount[_texture.name]);
        }

        snapshots++;
        if (snapshotsBeforeCollectGarbage > 0 && snapshotsBeforeCollectGarbage <= snapshots)
        {
            snapshots = 0;
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Unloading assets used by a prefab
    /// </summary>
    /// <param name="_prefab"></param>
    private void UnloadPrefab(GameObject _prefab)
    {
        var _renderers = _prefab.GetComponents<Renderer>().ToList();
        _renderers.AddRange(_prefab.GetComponentsInChildren<Renderer>(true).ToList());

        foreach (var _renderer in _renderers)
        {
            if (_renderer.GetType() == typeof(SkinnedMeshRenderer))
            {
                Resources.UnloadAsset((_renderer as SkinnedMeshRenderer).sharedMesh);
            }

            foreach (var _mat in _renderer.sharedMaterials)
            {
                Resources.UnloadAsset(_mat.mainTexture);
                Resources.UnloadAsset(_mat);
            }
        }

        var _animators = _prefab.GetComponents<Animator>().ToList();
        _animators.AddRange(_prefab.GetComponentsInChildren<Animator>(true).ToList());

        foreach (var _animator in _animators)
        {
            Resources.UnloadAsset(_animator.runtimeAnimatorController);
        }

        var _meshFilters = _prefab.GetComponents<MeshFilter>().ToList();
        _meshFilters.AddRange(_prefab.GetComponentsInChildren<MeshFilter>(true).ToList());

        foreach (var _drawableElement in _meshFilters)
        {
            Resources.UnloadAsset(_drawableElement);
        }
    }

    /// <summary>
    /// DEBUG
    /// </summary>
    /// <param name="_msg"></param>
    private void Log(string _msg)
    {
        if (this.showLog)
        {
#if MODULE_DEBUG
            GenericLogger.AddEmptyLog();
            GenericLogger.AddGeneralItem(_msg, "CAPTURE MANAGER", DebugColor.Captures);
#endif
        }

    }

#endregion Private functions

    public bool TryGetRenderTextureByID(string id, out Texture renderTexture)
    {
        bool result = false;
        if (texturesDict.ContainsKey(id))
        {
            Texture _texture = texturesDict[id];
            NewSnapshot(_texture);

            renderTexture = _texture;
            result = true;
        }
        else
        {
            renderTexture = null;
        }

        return result;
    }
}
