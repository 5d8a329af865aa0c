using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ObjectRenderer : MonoBehaviour
{
	public Transform anchor;
	public GameObject floorPlane;

	[SerializeField]
	int m_depthForSkipRenterToTexture = 51;

	[SerializeField]
	Color m_clearFlagColor;

	[SerializeField]
	UnityStandardAssets.ImageEffects.Antialiasing m_antialiasingComponent;

	[SerializeField]
	UnityStandardAssets.ImageEffects.BloomOptimized m_bloomOptimizedComponent;

	[SerializeField]
	AmplifyColorEffect m_amplifyColorEffectComponent;

	[SerializeField]
	BeautifyEffect.Beautify m_beautifyComponent;

	public bool ShowPlane
	{
		get { return floorPlane.activeSelf; }
		set { floorPlane.SetActive(value); }
	}

	/// <summary> quick access </summary>
	public static ObjectRenderer Instance
	{
		get;
		private set;
	}

	public Camera Cam
	{
		get;
		private set;
	}

	/// <summary> cached values </summary>
	GameObject instantiatedObject;
	string thumbnailConfigId;

	static readonly float RT_RES_MULTIPLIER_HIGHEND_DEVICES_LOW_RES = 2f;

	static readonly float RT_RES_MULTIPLIER_HIGHEND_DEVICES_HIGH_RES = 1.25f;

	static readonly int SCREEN_WIDTH_IS_LOW_RES = 1280;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	void Start()
	{
		Cam = GetComponent<Camera>();
		gameObject.SetActive(false);

		UnityStandardAssets.ImageEffects.Antialiasing rtAntialiasing = GetComponent<UnityStandardAssets.ImageEffects.Antialiasing>();
		if(rtAntialiasing != null)
		{
			rtAntialiasing.enabled = QualitySettingsConfigurator.Instance.UseRTAntialiasing;
		}
	}

	public Texture GetRenderTexture()
	{
		return Cam.targetTexture;
	}

	/// <summary>
	/// Opens the instantiated.
	/// </summary>
	/// <returns>The instantiated.</returns>
	/// <param name="_go">Game object.</param>
	/// <param name="_configId">Config identifier.</param>
	/// <param name="_width">Width.</param>
	/// <param name="_height">Height.</param>
	/// <param name="_fov">Fov.</param>
	/// <param name="_near">Near.</param>
	/// <param name="_far">Far.</param>
	public Texture OpenInstantiated(GameObject _go, string _configId, int _width, int _height, float _fov = 15f, float _near = 1f, float _far = 30f, bool _autoIncreaseSharpeness = true, bool skipRenterToTexture = false)
	{
		SetCameraAttributes(_fov, _near, _far, skipRenterToTexture);

		// move item in the proper place
		instantiatedObject = _go;
		instantiatedObject.transform.parent = this.anchor;

		ThumbnailConfigsArray confs = _go.GetComponent<ThumbnailConfigsArray>();
		thumbnailConfigId = _configId;

		if(confs == null)
		{
			instantiatedObject.transform.localPosition = Vector3.zero;
			instantiatedObject.transform.localRotation = Quaternion.identity;
		}
		else
		{
			ThumbnailConfig _config = confs.GetConfig(_configId);
			if(_config != null)
			{
				_config.PreApplyConfig(_go, Cam);
				_config.ApplyConfig(_go, Cam);
			}
		}

		BravoExtensionMethods.MoveToLayer(instantiatedObject.transform, this.gameObject.layer);

		if(ShowPlane)
		{
			floorPlane.transform.position = _go.transform.position;
			floorPlane.transform.forward = -_go.transform.up;
		}

		RenderTexture rt = null;
		if(skipRenterToTexture == false)
		{
			rt = CreateRenderTexture(_width, _height, _autoIncreaseSharpeness);
		}
		else if(Cam.targetTexture != null)
		{
			CleanRenderTexture();
		}

		this.gameObject.SetActive(true);

		return rt;
	}

	/// <summary>
	/// Opens the instantiated.
	/// </summary>
	/// <returns>The instantiated.</returns>
	/// <param name="_go">Game object.</param>
	/// <param name="_width">Width.</param>
	/// <param name="_height">Height.</param>
	/// <param name="_fov">Fov.</param>
	/// <param name="_near">Near.</param>
	/// <param name="_far">Far.</param>
	public Texture OpenInstantiated(GameObject _go, Vector3 _offsetPos, Vector3 _offsetRot, int _width, int _height, float _fov = 15f, float _near = 1f, float _far = 30f, Vector3 _size = default(Vector3))
	{
		SetCameraAttributes(_fov, _near, _far);

		instantiatedObject = _go;
		instantiatedObject.transform.parent = this.anchor;
		instantiatedObject.transform.localPosition = _offsetPos;
		instantiatedObject.transform.localRotation = Quaternion.Euler(_offsetRot);
		if(_size != default(Vector3))
		{
			instantiatedObject.transform.localScale = _size;
		}

		BravoExtensionMethods.MoveToLayer(instantiatedObject.transform, this.gameObject.layer);
		RenderTexture rt = CreateRenderTexture(_width, _height, true);
		this.gameObject.SetActive(true);

		return rt;
	}

	public void SetCameraAttributes(float _fov, float _near, float _far, bool skipRenterToTexture = false)
	{
		Cam.fieldOfView = _fov;
		Cam.nearClipPlane = _near;
		Cam.farClipPlane = _far;
		ConfigureCamera(skipRenterToTexture);
	}


	void ConfigureCamera(bool skipRenterToTexture)
	{
		if(skipRenterToTexture)
		{
			Cam.depth = m_depthForSkipRenterToTexture;
			Cam.clearFlags = CameraClearFlags.SolidColor;
		}
		else
		{
			Cam.depth = -2;
			Cam.clearFlags = CameraClearFlags.Color;
			Cam.backgroundColor = m_clearFlagColor;
		}
		

		if(m_antialiasingComponent != null)
		{
			m_antialiasingComponent.enabled = !skipRenterToTexture;
		}

		if(m_beautifyComponent != null)
		{
			m_beautifyComponent.enabled = !skipRenterToTexture;
		}

		if(m_bloomOptimizedComponent != null)
		{
			m_bloomOptimizedComponent.enabled = !skipRenterToTexture;
		}

		if(m_amplifyColorEffectComponent != null)
		{
			m_amplifyColorEffectComponent.enabled = !skipRenterToTexture;
		}

		Cam.allowHDR = !skipRenterToTexture;
	}


	public RenderTexture CreateRenderTexture(int _width, int _height, bool _autoIncreaseSharpeness = true)
	{
		// resolution
		int width = _width;
		int height = _height;
		if(QualitySettingsConfigurator.Instance.UseFXAA) 
		{
			if (_autoIncreaseSharpeness == true)
			{
				float resMultiplier = 1f;
				bool isLowRes = (Screen.width <= SCREEN_WIDTH_IS_LOW_RES);

				resMultiplier = isLowRes == false ? RT_RES_MULTIPLIER_HIGHEND_DEVICES_HIGH_RES : RT_RES_MULTIPLIER_HIGHEND_DEVICES_LOW_RES;

				width = (int)(_width * resMultiplier);
				height = (int)(_height * resMultiplier);
			}
		}
		

		float resolutionMultiplierConfigurable = QualitySettingsConfigurator.Instance.resolutionMultiplier;
		width = (int)(width * resolutionMultiplierConfigurable);
		height = (int)(height * resolutionMultiplierConfigurable);


		// if RT is NULL create new
		if(Cam.targetTexture != null)
		{
			// if RT is the correct resolution reuse it
			if (Cam.targetTexture.width == width && Cam.targetTexture.height == height)
			{
				return Cam.targetTexture;
			}

			// RT is NOT the correct format, to be sure destroy it.
			Destroy(Cam.targetTexture);
		}

		// create the RT
		RenderTexture rt = new RenderTexture(width, height, 16);
		rt.name = string.Format("RT {0}x{1}", width, height);

		RenderTextureFormat RTFormat =  RenderTextureFormat.Default;
		#if UNITY_ANDROID
		RTFormat = Blackboard.androidAlphaRTFormat;
		#endif

		rt.format = RTFormat;
		rt.wrapMode = TextureWrapMode.Clamp;
		rt.filterMode = FilterMode.Bilinear;
		rt.anisoLevel = 1;

		rt.useMipMap = false;

		// assign RT to camera target texture
		Cam.targetTexture = rt;

		return rt;
	}

	/// <summary>
	/// Close instance
	/// </summary>
	public void Close(bool _destroyInstantiatedObject = true)
	{
		this.gameObject.SetActive(false);
		if(_destroyInstantiatedObject)
			Destroy(instantiatedObject);
		CleanRenderTexture();
	}

	/// <summary>
	/// Cleans the render texture.
	/// </summary>
	void CleanRenderTexture()
	{
		RenderTexture rt = Cam.targetTexture;
		Cam.targetTexture = null;
		if(rt!=null)
		{
			rt.Release();
			if(Application.isPlaying)
				Destroy(rt);
			else
				DestroyImmediate(rt);
		}
	}

	/// <summary>
	/// Gets the size of the rect transform in pixels.
	/// </summary>
	/// <returns>The rect transform size in pixels.</returns>
	/// <param name="_hudCamera">Canvas's camera.</param>
	/// <param name="_rectTransform">RectTransform.</param>
	public static Vector2 GetRectTransformSizeInPixels(Camera _hudCamera, RectTransform _rectTransform)
	{
		Vector3[] corners = new Vector3[4];
		_rectTransform.GetWorldCorners(corners);
		corners[0] = _hudCamera.WorldToScreenPoint(corners[0]);
		corners[2] = _hudCamera.WorldToScreenPoint(corners[2]);
		return new Vector2()
		{
			x = Mathf.Abs(corners[0].x - corners[2].x),
			y = Mathf.Abs(corners[0].y - corners[2].y)
		};
	}

	public void ToggleToneMapoping(bool _toggle)
	{
		AmplifyColorEffect tone = Cam.GetComponent<AmplifyColorEffect>();
		if(tone != null)
			tone.enabled = _toggle;
	}

	/// <summary>
	/// Destroys the instantiated object.
	/// </summary>
	public void DestroyInstantiatedObject()
	{
		if(instantiatedObject != null)
		{
			Destroy(instantiatedObject);
		}
	}
}
