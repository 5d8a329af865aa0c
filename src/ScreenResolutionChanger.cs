using UnityEngine;
using System.Collections.Generic;
using GameSparks;

public class ScreenResolutionChanger : MonoBehaviour {

	[Tooltip("Sets tyhe resolution increment or decrment. < 1: Downsample ; > 1SuperSample")]
	public float resolutionMultiplier = 1.0f;
	[Tooltip("Connfigures the filter mode of the output texture. Use only point or biliniar")]
	public FilterMode textureFilterMode = FilterMode.Point;
	[Tooltip("Configures the texture antialiasing")]
	public int textureAntialias = 0;
	[Tooltip("Render texturte format")]
	public RenderTextureFormat rtFormat = RenderTextureFormat.ARGB4444;
	[Tooltip("The depth of the rt camera. use this to avoid dowmsamplig the hud for example")]
	public float cameraDepth;
	[Tooltip("Wich material you whant to render the image. Normally Unlit/texture")]
	public Material renderMaterial;
	public Mesh meshToRenderRT;
	public RenderTexture renderTexture;
	//Cameras in the scene to be resized
	private List<Camera> sceneCameras;

	private float lastResoultionMultiplier;
	private int lastAntialiasSetting;
	private Camera cameraToTrack;
	private bool initialized;
	private bool isUsingRt = false;
	[Tooltip("Initialize on Awake")]
	public bool enableOnAwake = true;
	[Tooltip("Should it update all the time. Only works in editor")]
	public bool updateOnlyOnAwake = true;

	public Vector3 positionModifier = Vector3.zero;
	public Vector3 rotationModifier = Vector3.zero;
	private bool isValid = true;

	static public Camera RtCamera
	{
		get;
		private set;
	}

	void Awake() 
	{
		if( enableOnAwake ) 
		{
			Initialize(null, resolutionMultiplier);
		}
	}
	
	void OnDisable() {
		if (isValid) {
			cameraToTrack.targetTexture = null;
			Destroy (renderTexture);
		
			initialized = false;
		}
			
	}

	public void Initialize( Camera _cameraToTrack, float _resolutionMultplier) 
	{

		if(initialized)
			return;
		
		initialized = true;
		resolutionMultiplier = _resolutionMultplier;
		RtCamera = gameObject.GetComponent<Camera> ();
		RtCamera.clearFlags = CameraClearFlags.Nothing;
		RtCamera.backgroundColor = new Color( 0, 0, 0, 0 );
		RtCamera.cullingMask = 0;
		RtCamera.allowHDR = false;
		RtCamera.useOcclusionCulling = false;
		RtCamera.depth = cameraDepth;
		SetCamera (_cameraToTrack);
		ConfigureRenderTexture ();
	}

	void Update() {
	}

	private void ConfigureRenderTexture() {
		if (cameraToTrack != null) {
			int w = (int)(Screen.width * resolutionMultiplier);
			int h = (int)(Screen.height * resolutionMultiplier);

			if (w < 4) w = 4;
			if (h < 4) h = 4;

			CreateRT (w, h, 24, textureFilterMode);
		}
	}

	void CreateRT( int _width, int _height, int _depth, FilterMode _filtermode) 
	{
		if( renderTexture != null ) 
		{
			cameraToTrack.targetTexture = null;
			if( Application.isPlaying )
				Destroy( renderTexture );
			else
				DestroyImmediate( renderTexture );
		}

		float diference = (Screen.width * 1.0f) / _width;

		bool forceRender = false;
#if UNITY_EDITOR
		forceRender = true;

#endif
		if (diference > 1.1f||forceRender )
		{
			GTDebug.Log (GTDebug.Context.Downsample, "Downsampling");
			isUsingRt = true;
			renderTexture = new RenderTexture(_width,_height,_depth, rtFormat );
			renderTexture.useMipMap = false;
			renderTexture.anisoLevel = 0;
			renderTexture.wrapMode = TextureWrapMode.Clamp;
			renderTexture.filterMode = _filtermode;
			renderTexture.antiAliasing = textureAntialias;
			renderTexture.Create();
			renderTexture.name = "ScreenResolutionChanger";

			renderMaterial.mainTexture = renderTexture;

			RtCamera = GetComponent<Camera>();
			if( !this.enabled ) 
			{
				this.enabled = true;
				RtCamera.enabled = true;
			}
			
			SetCamera( cameraToTrack );
		}
		else
		{
			if( cameraToTrack == null) 
			{
				cameraToTrack = Camera.main;
			}
			
			transform.SetParent( cameraToTrack.transform, false );
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;

			RtCamera = cameraToTrack;
			this.enabled = false;
			GetComponent<Camera>().enabled = false;

		}
	}
	
	void SetCamera(Camera _camera) 
	{
		if( _camera == null ) 
		{
			_camera = Camera.main;
		}
		cameraToTrack = _camera;
		
		cameraToTrack.targetTexture = renderTexture;

		transform.SetParent (cameraToTrack.transform, false);
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;

		RtCamera.fieldOfView = cameraToTrack.fieldOfView;
	}


	public void ChangeResolutionMultiplier(float _newValue) 
	{
		resolutionMultiplier = _newValue;
		ConfigureRenderTexture ();
	}

	void OnPostRender() 
	{
		if (isUsingRt)
		{
			GL.PushMatrix();
			GL.LoadOrtho();
			renderMaterial.SetPass(0);
			GL.Begin(GL.QUADS);
			GL.TexCoord2( 0.0f, 0.0f );
			GL.Vertex3( 0.0f, 0.0f, 0.0f );
			GL.TexCoord2( 0.0f, 1.0f );
			GL.Vertex3( 0.0f, 1.0f, 0.0f );
			GL.TexCoord2( 1.0f, 1.0f );
			GL.Vertex3( 1.0f, 1.0f, 0.0f );
			GL.TexCoord2( 1.0f, 0.0f );
			GL.Vertex3( 1.0f, 0.0f, 0.0f );
			GL.End();
			GL.PopMatrix();

			renderTexture.DiscardContents ();
		}
	}

}
