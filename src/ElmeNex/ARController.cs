/*
 * Runs an ARKit world-tracking session through the Unity ARKit plugin and drives two cameras from
 * it: one that gets the device video and the generated planes, and one for content. StartARSession
 * creates the native session once, runs horizontal plane detection, sets up both cameras and
 * applies the scale. After that, Update copies the tracked pose and projection to both cameras
 * each frame and hit-tests single touches against the detected planes. Native anchor events
 * create, update and remove ARPlane copies, stored by anchor identifier. A hit, or optionally the
 * first plane found, records a position that either shifts the content camera's parent or places
 * contentAnchor, depending on the mode chosen at start. StopARSession pauses the session, restores
 * transforms and lighting, and raises OnSessionStops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.XR.iOS;





namespace ElmeNex
{
	public class ARController : MonoBehaviour
	{
		/// <summary>
		/// Raised after each hit test, for failures too, with the success flag and contentAnchor;
		/// static, so listeners need no reference to the controller.
		/// </summary>
		public static event Action<bool, Transform> OnTouchHit;
		public static event Action OnSessionStops;

		/// <summary>
		/// Set once the native interface has been fetched; it stays true after StopARSession, so a
		/// restart reuses the same interface.
		/// </summary>
		public bool IsARSessionCreated { get; private set; }

		/// <summary>
		/// True from StartARSession until StopARSession; Update checks it, and it makes repeated
		/// start or stop calls do nothing.
		/// </summary>
		public bool IsARSessionActive { get; private set; }

		public UnityARSessionNativeInterface ActiveARSession { get; private set; }

		/// <summary>
		/// Uniform scale of the content camera's parent, kept within 0.01 to 100 by
		/// ModifyScaleFactor and reset to 1 on stop.
		/// </summary>
		public float ScaleFactor { get; private set; }

		public ARTrackingState TrackingState { get; private set; }

		public ARTrackingStateReason TrackingStateReason { get; private set; }

		public ARPlane SelectedPlane { get; private set; }

		[Header("Configuration")]
		public Camera trackingDataCamera;
		public LayerMask trackingDataCameraCullingMask;
		public Material drawARVideoMaterial;
		public Camera contentCamera;
		public LayerMask contentCameraCullingMask;
		/// <summary>
		/// Switched to the opposite state of the AR cameras by ToggleARCameras.
		/// </summary>
		public Camera[] camerasToDisableWhenARStarts;
		/// <summary>
		/// Prefab cloned for each plane anchor; if it is null when OnEnable runs, no anchor events
		/// are subscribed and no planes are made.
		/// </summary>
		public ARPlane planeTemplate;
		public Transform contentAnchor;
		public Light directionalLight;
		/// <summary>
		/// When set, the first generated plane's position is used as if it had been hit, so content
		/// is placed without a touch.
		/// </summary>
		public bool moveAutoWhenFirstPlaneIsFound;

		[Header("Initialization")]
		public bool getPointCloudData = true;

		public bool getLightEstimation = true;

		/// <summary>
		/// Hit tests look up the hit anchor's identifier here to find the plane to select.
		/// </summary>
		private Dictionary<string, ARPlane> generatedPlanes = new Dictionary<string, ARPlane>();

		/// <summary>
		/// Captured in SetupCameras; ModifyScaleFactor and StopARSession use it, so both need a
		/// StartARSession to have run first.
		/// </summary>
		private Transform arContentCameraParent;

		/// <summary>
		/// Chosen per StartARSession: true moves the content camera's parent, false moves
		/// contentAnchor.
		/// </summary>
		private bool moveCameraToHitPosition;

		/// <summary>
		/// Unscaled position of the last hit; the scaled placement is recomputed from it whenever
		/// ScaleFactor changes.
		/// </summary>
		private Vector3 lastHitPosition = Vector3.zero;

		/// <summary>
		/// Saved at start and restored on stop, because frame updates overwrite the light with
		/// estimates.
		/// </summary>
		private float originalLightIntensity;

		private float originalLightTemperature;

		private bool touchControlsEnabled = true;

		private bool showPlanes = true;

		/// <summary>
		/// Result types tried in order by HitTestEachFrame; only hits inside a detected plane's
		/// extent count.
		/// </summary>
		private static ARHitTestResultType[] ALLOWED_HIT_RESULT_TYPES = new ARHitTestResultType[] { ARHitTestResultType.ARHitTestResultTypeExistingPlaneUsingExtent };		

		public static bool IsSupported()
		{
			return false;
		}

		public void StartARSession(bool _moveCameraToHitPosition = false, float _initialScaleFactor = 1.0f)
		{
			// While a session is active this call does nothing, so the mode and initial scale of a
			// running session cannot be changed here.
			if (!this.IsARSessionActive)
			{
				moveCameraToHitPosition = _moveCameraToHitPosition;

				if (!this.IsARSessionCreated)
				{
					this.CreateARSession();
				}

				ARKitWorldTrackingSessionConfiguration sessionConfiguration = new ARKitWorldTrackingSessionConfiguration(UnityARAlignment.UnityARAlignmentGravity,
					UnityARPlaneDetection.UnityARPlaneDetectionHorizontal, this.getPointCloudData, this.getLightEstimation);

				this.ActiveARSession.RunWithConfigAndOptions(sessionConfiguration, default(UnityARSessionRunOption));

				// SetupCameras must run before ModifyScaleFactor, which uses the
				// arContentCameraParent that SetupCameras sets.
				this.SetupCameras(trackingDataCamera, contentCamera);
				this.ModifyScaleFactor(_initialScaleFactor);

				if (directionalLight != null)
				{
					originalLightIntensity = directionalLight.intensity;
					originalLightTemperature = directionalLight.colorTemperature;
				}

				this.touchControlsEnabled = true;
				this.IsARSessionActive = true;
				this.showPlanes = true;
			}
		}

		private void CreateARSession()
		{
			this.ActiveARSession = UnityARSessionNativeInterface.GetARSessionNativeInterface();
			this.IsARSessionCreated = true;
		}

		public void StopARSession()
		{
			if (this.IsARSessionActive)
			{
				this.IsARSessionActive = false;
				this.ScaleFactor = 1;

				// Pause keeps the native interface, and the next StartARSession runs it again with
				// a new configuration.
				this.ActiveARSession.Pause();
				this.TrackingState = ARTrackingState.ARTrackingStateNotAvailable;
				this.TrackingStateReason = ARTrackingStateReason.ARTrackingStateReasonInitializing;

				this.ToggleARCameras(false);

				// The camera parent goes back to identity, undoing both the scale and the offset
				// from UpdateContentCameraPosition.
				this.arContentCameraParent.transform.localScale = Vector3.one;
				this.arContentCameraParent.transform.localPosition = Vector3.zero;
				this.arContentCameraParent.transform.localRotation = Quaternion.identity;
				this.lastHitPosition = Vector3.zero;
				this.SelectedPlane = null;

				this.contentAnchor.transform.localPosition = Vector3.zero;
				this.contentAnchor.transform.localRotation = Quaternion.identity;

				// Removing UnityARVideo here lets the next SetupCameras add a fresh one with
				// drawARVideoMaterial assigned.
				Destroy(this.trackingDataCamera.GetComponent<UnityARVideo>());

				if (directionalLight != null)
				{
					directionalLight.intensity = originalLightIntensity;
					directionalLight.colorTemperature = originalLightTemperature;
				}

				foreach (KeyValuePair<string, ARPlane> planeTemplate in this.generatedPlanes)
				{
					ActiveARSession.RemoveUserAnchor(planeTemplate.Key);
				}

				if (OnSessionStops != null)
				{
					OnSessionStops();
				}
			}
		}

		public void StopDetectingPlanesAndPoints()
		{
			// Runs the session again with plane detection and the point cloud turned off, keeping
			// light estimation; ActiveARSession is null until a session has been started.
			ARKitWorldTrackingSessionConfiguration sessionConfiguration = new ARKitWorldTrackingSessionConfiguration(UnityARAlignment.UnityARAlignmentGravity,
				UnityARPlaneDetection.UnityARPlaneDetectionNone, false, this.getLightEstimation);

			this.ActiveARSession.RunWithConfigAndOptions(sessionConfiguration, default(UnityARSessionRunOption));
		}

		public void ModifyScaleFactor(float _newScaleFactor)
		{
			this.ScaleFactor = _newScaleFactor;
			// Example: 0 becomes 0.01 and 150 becomes 100.
			this.ScaleFactor = Mathf.Clamp(this.ScaleFactor, 0.01f, 100.0f);
			this.arContentCameraParent.transform.localScale = Vector3.one * this.ScaleFactor;

			// Placement is redone with the new scale; for example, a hit at (1,0,2) with scale 2
			// puts the camera parent at (-2,0,-4), or the anchor at (2,0,4).
			if (this.moveCameraToHitPosition)
			{
				this.UpdateContentCameraPosition();
			}
			else
			{
				this.UpdateContentAnchorPosition();
			}
		}

		private void UpdateContentCameraPosition()
		{
			// Scaling by a uniform vector is the same as lastHitPosition * ScaleFactor.
			Vector3 scaledPosition = Vector3.Scale(this.lastHitPosition, (Vector3.one * this.ScaleFactor));
			// Negated so that, with the parent scaled by the same factor, a point at
			// lastHitPosition in tracking space ends up at the world origin.
			this.arContentCameraParent.transform.localPosition = -scaledPosition;
		}

		private void UpdateContentAnchorPosition()
		{
			Vector3 scaledPosition = Vector3.Scale(this.lastHitPosition, (Vector3.one * this.ScaleFactor));
			this.contentAnchor.transform.localPosition = scaledPosition;
		}

		public void ToggleTouch(bool _toggle)
		{
			this.touchControlsEnabled = _toggle;
		}

		public void ToggleContentCamera(bool _toggle)
		{
			this.contentCamera.gameObject.SetActive(_toggle);
		}

		private void Awake()
		{
			this.ScaleFactor = 1.0f;
			// Both AR cameras start inactive; ToggleARCameras turns them on when a session starts.
			ToggleContentCamera(false);
			this.trackingDataCamera.gameObject.SetActive(false);
			
		}

		private void OnEnable()
		{
			// These are static native events, so OnDisable must remove exactly the same handlers,
			// using the same planeTemplate check.
			UnityARSessionNativeInterface.ARFrameUpdatedEvent += UnityARSessionNativeInterface_ARFrameUpdatedEvent;

			if (planeTemplate != null)
			{
				UnityARSessionNativeInterface.ARAnchorAddedEvent += AddAnchor;
				UnityARSessionNativeInterface.ARAnchorUpdatedEvent += UpdateAnchor;
				UnityARSessionNativeInterface.ARAnchorRemovedEvent += RemoveAnchor;
			}
		}

		private void OnDisable()
		{
			UnityARSessionNativeInterface.ARFrameUpdatedEvent -= UnityARSessionNativeInterface_ARFrameUpdatedEvent;

			if (planeTemplate != null)
			{
				UnityARSessionNativeInterface.ARAnchorAddedEvent -= AddAnchor;
				UnityARSessionNativeInterface.ARAnchorUpdatedEvent -= UpdateAnchor;
				UnityARSessionNativeInterface.ARAnchorRemovedEvent -= RemoveAnchor;
			}
		}

		public void Update()
		{
			if (this.IsARSessionActive)
			{
				Matrix4x4 cameraPose = this.ActiveARSession.GetCameraPose();
				Matrix4x4 projectionMatrix = this.ActiveARSession.GetCameraProjection();

				Vector3 worldPosition = UnityARMatrixOps.GetPosition(cameraPose);
				Quaternion rotation = UnityARMatrixOps.GetRotation(cameraPose);

				// Both cameras get the same pose and projection so the content lines up with the
				// video; the hit test then uses this frame's tracking camera.
				this.trackingDataCamera.transform.localPosition = worldPosition;
				this.trackingDataCamera.transform.localRotation = rotation;
				this.trackingDataCamera.projectionMatrix = projectionMatrix;

				this.contentCamera.transform.localPosition = worldPosition;
				this.contentCamera.transform.localRotation = rotation;
				this.contentCamera.projectionMatrix = projectionMatrix;
				this.HitTestEachFrame();
			}
		}

		private void UnityARSessionNativeInterface_ARFrameUpdatedEvent(UnityARCamera _arCamera)
		{
			this.TrackingState = _arCamera.trackingState;
			this.TrackingStateReason = _arCamera.trackingReason;

			if (this.directionalLight != null)
			{
				float lightValue = _arCamera.lightEstimation.ambientIntensity;
				// The estimate is divided by 1000; for example, 1000 gives intensity 1.
				this.directionalLight.intensity = lightValue / 1000;
				this.directionalLight.colorTemperature = _arCamera.lightEstimation.ambientColorTemperature;
			}
		}

		//Plane hit-test https://docs.unity3d.com/560/Documentation/ScriptReference/PlaneAlignment.html
		public void HitTestEachFrame()
		{
			if (this.touchControlsEnabled == false)
			{
				return;
			}

			if (IsPointerOverUIObject() == false)
			{
				// Only one-finger touches that are moving or have just ended are tested, so a drag
				// places content again on every frame.
				if (Input.touchCount == 1 && (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Moved))
				{
					Touch touch = Input.GetTouch(0);
					// ScreenToViewportPoint maps the touch into the 0 to 1 range across the
					// screen.
					Vector3 screenPosition = this.trackingDataCamera.ScreenToViewportPoint(touch.position);
					ARPoint point = new ARPoint
					{
						x = screenPosition.x,
						y = screenPosition.y
					};

					foreach (ARHitTestResultType resultType in ARController.ALLOWED_HIT_RESULT_TYPES)
					{
						// The first result type that hits ends the search.
						if (this.HitTestWithResultType(point, resultType))
						{
							return;
						}
					}
				}
			}
		}

		private bool HitTestWithResultType(ARPoint point, ARHitTestResultType resultTypes)
		{
			List<ARHitTestResult> hitResults = UnityARSessionNativeInterface.GetARSessionNativeInterface().HitTest(point, resultTypes);

			bool hitSuccess = false;

			// Only a single result is used; zero or several results are reported as a failure.
			if (hitResults.Count == 1)
			{
				foreach (ARHitTestResult hitResult in hitResults)
				{
					// A hit on an anchor that is not in generatedPlanes still moves content but
					// selects no plane.
					if (this.generatedPlanes.ContainsKey(hitResult.anchorIdentifier)) 
					{ 
						ARPlane planeTemplate = this.generatedPlanes[hitResult.anchorIdentifier];

						if (this.SelectedPlane != null)
						{
							this.SelectedPlane.Unselect();
						}

						this.SelectedPlane = planeTemplate;
						this.SelectedPlane.Select();
					}

					this.lastHitPosition = UnityARMatrixOps.GetPosition(hitResult.worldTransform);

					if (this.moveCameraToHitPosition)
					{
						this.UpdateContentCameraPosition();
					}
					else
					{
						this.UpdateContentAnchorPosition();
					}

					hitSuccess = true;
					break;
				}
			}

			// Raised once per result type tested, with false when nothing was used.
			if (OnTouchHit != null)
			{
				OnTouchHit(hitSuccess, this.contentAnchor);
			}
			return hitSuccess;
		}
		//end hit-test

		// Generated planes handling
		private void AddAnchor(ARPlaneAnchor _anchorData)
		{
			ARPlane planeObject = Instantiate<ARPlane>(this.planeTemplate);
			planeObject.name = string.Format("AR Plane: {0}", _anchorData.identifier);
			// The plane and all its children take the tracking data camera's layer.
			planeObject.SetLayerRecursively(planeObject.transform, this.trackingDataCamera.gameObject.layer);

			planeObject.SetAnchorData(_anchorData);

			if (this.showPlanes == false)
			{
				planeObject.Toggle(this.showPlanes);
			}

			// Checked before Add, so this is true only when the dictionary was empty.
			bool isFirstPlane = this.generatedPlanes.Count == 0;

			// Dictionary.Add throws if the identifier is already stored.
			this.generatedPlanes.Add(planeObject.AnchorData.identifier, planeObject);

			if (isFirstPlane && this.moveAutoWhenFirstPlaneIsFound)
			{
				this.lastHitPosition = UnityARMatrixOps.GetPosition(planeObject.AnchorData.transform);

				if (this.moveCameraToHitPosition)
				{
					this.UpdateContentCameraPosition();
				}
				else
				{
					this.UpdateContentAnchorPosition();
				}
			}
		}

		private void RemoveAnchor(ARPlaneAnchor _anchorData)
		{
			string key = _anchorData.identifier;
			// Identifiers that are not stored are ignored; the same holds in UpdateAnchor.
			if (this.generatedPlanes.ContainsKey(key))
			{ 
				ARPlane planeObject = this.generatedPlanes[key];
				planeObject.Remove();
				this.generatedPlanes.Remove(key);
			}
		}

		private void UpdateAnchor(ARPlaneAnchor _anchorData)
		{
			string key = _anchorData.identifier;
			if (this.generatedPlanes.ContainsKey(key))
			{
				ARPlane planeObject = this.generatedPlanes[key];
				planeObject.SetAnchorData(_anchorData);
			}
		}

		public int GetGeneratedPlanesCount()
		{
			return this.generatedPlanes.Count;
		}

		public void ToggleShowPlanes(bool _toggle)
		{
			// Only existing planes change; showPlanes is left as it is, so planes added later
			// follow showPlanes instead.
			foreach (KeyValuePair<string, ARPlane> planeTemplate in this.generatedPlanes)
			{
				planeTemplate.Value.Toggle(_toggle);
			}
		}
		//End generated planes handling

		private void SetupCameras(Camera _arDataCamera , Camera _arContentCamera)
		{
			_arDataCamera.cullingMask = trackingDataCameraCullingMask;
			_arContentCamera.cullingMask = contentCameraCullingMask;

			// Both cameras clear only depth, so the color already in the target stays beneath what
			// they draw.
			_arDataCamera.clearFlags = CameraClearFlags.Depth;
			_arContentCamera.clearFlags = CameraClearFlags.Depth;

			UnityARVideo arVideo = _arDataCamera.GetComponent<UnityARVideo>();
			// The component and its material are set only when none is present yet.
			if (arVideo == null)
			{
				arVideo = _arDataCamera.gameObject.AddComponent<UnityARVideo>();	
				arVideo.m_ClearMaterial = drawARVideoMaterial;

			}

			this.ActiveARSession.SetCameraClipPlanes(_arDataCamera.nearClipPlane, _arDataCamera.farClipPlane);

			// Taken again on each start, so contentCamera may be reparented between sessions.
			this.arContentCameraParent = _arContentCamera.transform.parent;

			this.ToggleARCameras(true);
		}

		private bool IsPointerOverUIObject()
		{
			PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
			// Reads Input.mousePosition; any EventSystem raycast hit counts as over UI, and touch
			// hit tests are then skipped.
			eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			List<RaycastResult> results = new List<RaycastResult>();
			EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
			return results.Count > 0;
		}

		private void ToggleARCameras(bool _toggle)
		{
			this.ToggleContentCamera(_toggle);
			this.trackingDataCamera.gameObject.SetActive(_toggle);

			foreach (Camera cameraToDisable in this.camerasToDisableWhenARStarts)
			{
				cameraToDisable.gameObject.SetActive(!_toggle);
			}
		}
	}
}
