/*
 * UI component that shows a rendered texture in a child RawImage and uses a child Image as a
 * loading indicator. The indicator's Animation clip is loaded once from Resources and shared by
 * every instance. TakeSnapshot starts a coroutine that clears the current image and moves the
 * object onto the ThumbnailManager's layer. The coroutine then applies the object's config before
 * and after optional frame waits, renders through ThumbnailManager, and passes the texture to
 * SetTexture. Whenever a displayed texture is replaced or hidden, it goes to RemoveSnapshot and
 * the stored cache slot is freed. Initialize is guarded by a flag, so public entry points can call
 * it before or after Awake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Thumbnail :
    MonoBehaviour
{
    /// <summary>
    /// Scales the pixel frame size, but only when render-texture antialiasing is on.
    /// </summary>
    public float         resolutionMultiplier = 1f;
    public bool         autoHideOnDisable = true;
    RectTransform        tr;
    ThumbnailManager     thumbMngr;
    /// <summary>
    /// The object being snapshotted, kept so that OnDisable can destroy it if the component goes
    /// away mid-capture.
    /// </summary>
    GameObject           goToTakeSnapshot;

    Vector2              originalSize;

    static AnimationClip loadingAnimationClip;

            bool         isInitialized;
			/// <summary>
			/// Cache slot whose memory DisposeThumbnailCache frees; -1 means no slot.
			/// </summary>
			int 		 cacheSlotIndex = -1;

    public bool           isSetted
    {
        get
        {
            return rawImg != null && rawImg.texture != null;
        }
    }

    public Image          loadingImage { get; private set; }
    public RawImage       rawImg { get; private set; }


    void Awake()
    {
        tr = transform as RectTransform;

        Initialize();
    }


    void Initialize()
    {
        if (isInitialized)
        {
            return;
        }
        isInitialized = true;

        originalSize  = GetComponent<RectTransform>().sizeDelta;
        // GetComponentInChildren also checks this object itself, and picks the first match it
        // finds.
        loadingImage  = GetComponentInChildren<Image>();
        rawImg        = GetComponentInChildren<RawImage>();
        thumbMngr     = ThumbnailManager.Instance;

        if (loadingImage != null)
        {
            // set loader load animation
            var anim = loadingImage.GetComponent<Animation>();

            if (anim == null)
            {
                anim = loadingImage.gameObject.AddComponent<Animation>();
            }

            // An existing clip is left as it is. Only a missing clip gets the shared loading clip.
            if (anim.clip == null)
            {
                if (loadingAnimationClip == null)
                    loadingAnimationClip = Resources.Load<AnimationClip>("LoadingAnimation");

                anim.clip = loadingAnimationClip;
            }
        }
    }


    void Start()
    {
        // Unless a texture is already shown, this hides the raw image and leaves the loading
        // indicator active.
        if (isSetted) return;

        if (loadingImage != null)
        {
            loadingImage.gameObject.SetActive(false);
        }

        if (rawImg != null)
        {
            rawImg.enabled = false;
        }

        ShowLoading();
    }


    void OnEnable()
    {
        if (!isSetted)
        {
            ShowLoading();
        }

        if (onShow != null) onShow();
    }


    void OnDisable()
    {
        if (goToTakeSnapshot != null)
        {
            Destroy(goToTakeSnapshot);
        }

        if(autoHideOnDisable)Hide();

        if (onHide != null) onHide();
    }


    public void ShowLoading()
    {
        if (loadingImage == null) return;
        if (loadingImage.gameObject.activeInHierarchy) return;

        loadingImage.gameObject.SetActive(true);
    }


    public void Hide()
    {
        // Returns if the component was destroyed, which Unity's overloaded == reports as null.
        if (this == null) return;

        // Stops tweens targeting this component without completing them.
        DOTween.Kill(this, false);

        if (loadingImage != null)
        {
            loadingImage.gameObject.SetActive(false);
        }

        if (thumbMngr == null)
        {
            thumbMngr = ThumbnailManager.Instance;
        }

        // With nothing displayed, or no manager, only the loading indicator is hidden.
        if (!isSetted || thumbMngr == null) return;

        if (rawImg != null)
        {
            thumbMngr.RemoveSnapshot(rawImg.texture, false);

            DisposeThumbnailCache();

            rawImg.texture = null;
            rawImg.enabled = false;
        }
    }

    public void DestroyThumbnail()
    {
        Hide();

        if(goToTakeSnapshot != null)
        {
            MonoBehaviour.Destroy(goToTakeSnapshot);
        }
    }

    public void Remove(bool _reset = false)
    {
        Hide();

        if (_reset)
        {
            ShowLoading();
        }
    }


    /// <summary>
    /// Fits the raw image to the image's aspect ratio using the original width. For example, an
    /// original size of (200, 100) and a 400x400 image give a new size of (200, 200), so the raw
    /// image's sizeDelta becomes the difference, (0, 100).
    /// </summary>
    public void TakeSnapshot(Texture2D _image, float _sizeMultiplier = 1f)
    {
        Initialize();

        Vector2 newSize = originalSize;
        var ratio = _image.width * 1f / _image.height;

        newSize.y = newSize.x / ratio;

        newSize *= _sizeMultiplier;

        Vector2 anchorValue = new Vector2(newSize.x - originalSize.x, newSize.y - originalSize.y);

        rawImg.GetComponent<RectTransform>().sizeDelta = anchorValue;
        SetTexture(_image);
    }

    public void TakeSnapshot(
        string       _id,
        GameObject   _go,
        string       _thumbnailType = "DEFAULT",
        bool         _waitEndOfFrame = false,
        Vector2      _frameSize = new Vector2(),
        bool         _useShared = false,
        System.Action<Texture> _snapshotTaked = null)
    {

        if (this == null)
        {
            return;
        }

        // On an inactive object this returns and leaves _go alive. If the object is active itself
        // but inactive in the hierarchy, the branch below destroys _go, since coroutines cannot
        // start there.
        if (!gameObject.activeSelf)
        {
            return;
        }

        Initialize();

        if (gameObject.activeSelf && gameObject.activeInHierarchy)
        {
            goToTakeSnapshot = _go;
            StartCoroutine(TakeSnapshotCoroutine(_id, _go, _thumbnailType, _waitEndOfFrame, _frameSize, _useShared, _snapshotTaked));
        }
        else
        {
            Destroy(_go);
        }
    }


    IEnumerator TakeSnapshotCoroutine(
        string _id, GameObject _go,
        string _configId, bool _waitEndOfFrame,
        Vector2 _frameSize, bool _useShared,
        System.Action<Texture> _snapshotTaked = null)
    {
        // Clears any shown texture and brings back the loading indicator.
        Remove(true);

        if (_go == null)
        {
            yield break;
        }

        _go.transform.MoveToLayer(ThumbnailManager.Instance.gameObject.layer);

        ThumbnailConfigsArray thumbnailsConfig = _go.GetComponent<ThumbnailConfigsArray>();

        if (thumbnailsConfig == null)
        {
            yield break;
        }

        ThumbnailConfig config = thumbnailsConfig.GetConfig(_configId);

        if (config != null)
        {
            config.PreApplyConfig(_go, thumbMngr.Cam);
        }

        // The waits fall between PreApplyConfig and ApplyConfig.
        if (_waitEndOfFrame)
        {
            for (int i = 0; i < ThumbnailManager.Instance.framesToWaitBeforeTakingSnapshot; i++)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        // If the component was disabled during the waits, the object is destroyed and the callback
        // never runs.
        if (enabled)
        {
            // A zero size means the frame is measured in pixels from this rect through the HUD
            // camera. The manager is initialized first if it has no HUD camera yet.
            if (_frameSize == Vector2.zero)
            {
                if (thumbMngr.hudCamera == null)
                {
                    thumbMngr.Initialize();
                }

                _frameSize = ObjectRenderer.GetRectTransformSizeInPixels(thumbMngr.hudCamera, tr);
            }
            if (QualitySettingsConfigurator.Instance.UseRTAntialiasing)
                _frameSize *= resolutionMultiplier;

            if (config != null)
            {
                // The object is parented under the manager before ApplyConfig positions it.
                _go.transform.SetParent(thumbMngr.transform);

                config.ApplyConfig(_go, thumbMngr.Cam);
            }

            var texture = thumbMngr.TakeSnapshot(_id,_go, (int)_frameSize.x, (int)_frameSize.y, _useShared);

            // The callback receives the texture before SetTexture displays it.
            if (_snapshotTaked != null)
            {
                _snapshotTaked(texture);
            }

            SetTexture(texture);
        }
        else
        {
            Destroy(_go);
        }
    }

    public void SetTexture(Texture _texture)
    {
        Initialize();

        // A disabled component does not display the incoming texture. It releases the texture and
        // frees the stored cache slot instead.
        if (!enabled)
        {
            thumbMngr.RemoveSnapshot(_texture, false);

            DisposeThumbnailCache();

            return;
        }

        DOTween.Kill(this, false);

        if (loadingImage != null)
        {
            loadingImage.gameObject.SetActive(false);
        }

        // The previous texture and its cache slot are released before being replaced.
        if (isSetted)
        {
            thumbMngr.RemoveSnapshot(rawImg.texture, false);

            DisposeThumbnailCache();

        }

        if (rawImg != null)
        {
            rawImg.texture = _texture;
            rawImg.enabled = true;
        }
    }

	public void SetCacheSlotIndex(int _slotIndex)
	{
		cacheSlotIndex = _slotIndex;
	}

	public void DisposeThumbnailCache()
	{
        if (cacheSlotIndex != -1)
        {
            ThumbnailManager.Instance.CacheSystem.FreeThumbnailMemory(cacheSlotIndex);
        }
	}

    /// <summary>
    /// onShow is raised on enable and onHide on disable.
    /// </summary>
    public delegate void OnShowHideEvent();
    public event OnShowHideEvent onShow;
    public event OnShowHideEvent onHide;
}
