/*
 * Moves an RTS-style camera over ground found by raycasts against layerMask. Each Update runs one
 * of three modes: a timed transition started by GoTo, edge scrolling when followMouse is set, or
 * drag panning with pinch or scroll zoom, release inertia and springy zoom limits. Every movement
 * is clipped by BoundsClamp against segments cached from an AbstractCameraBounds on the same
 * object, and any leftover motion slides along the border that was hit. Initialize must set
 * cameraTarget before the screen-space paths can work, and Start disables the script if no bounds
 * component exists. The static OnZoom event fires on each zoom step and when a transition ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RTSCamera : MonoBehaviour
{
	public LayerMask layerMask;

	[Tooltip("Zoom limits spring effect curve")]
	public AnimationCurve zoomSpringCurve;

	[Header("Transition")]
	public AnimationCurve transitionCurve;

	/// <summary>
	/// Rays that go farther than 100 units count as misses, and GetHit then reports false and a
	/// zero point.
	/// </summary>
	private static readonly float RAYCAST_MAX_DISTANCE = 100f;

	/// <summary>
	/// Seconds a single finger must stay still before the stored inertia samples are thrown away.
	/// </summary>
	private static readonly float TIME_TO_CLEAR_INERTIA_IF_STATIONARY = 0.05f;

	private static readonly float ZOOM_OUTOFLIMITS_RECOVER_SPEED = 100f;

	/// <summary>
	/// An averaged inertia shorter than 0.02 world units per frame is dropped, so a slow release
	/// does not drift.
	/// </summary>
	private static readonly float INERTIA_MAGNITUDE_UMBRAL = 0.02f;

	/// <summary>
	/// The per-frame zoom delta (the change in pinch span in world units, or the scroll y) is
	/// clamped to the range -6 to 6.
	/// </summary>
	private static readonly float MAX_ZOOM_DELTA = 6f;

	[Header("Follow Mouse Mode")]
	public bool followMouse;

	/// <summary>
	/// Only width and height are read. Width sets the right threshold and 1 - width the left one;
	/// for example, 0.9 scrolls beyond 0.9 or below 0.1 of the viewport.
	/// </summary>
	public Rect normalizedFollowMouseBorder;

	[Header("Movement")]
	[Tooltip("Speed at which intertia is reduced")]
	public float inertiaReduction = 0.9f;

	[Tooltip("Multiplier applied to each stored traslation for inertia")]
	public float inertiaMultiplier = 0.7f;

	/// <summary>
	/// Sets the inertia ring size, and also the length of the window after which the samples
	/// restart.
	/// </summary>
	private static readonly float TIME_TO_READ_INERTIA = 0.1f;

	[Tooltip("SQR Umbral in world units used to know when we have started to move. TAP VS DRAG")]
	public float umbralToStartMoving = 0.0005f;

	public float smooth = 10f;

	private Vector3 oldTouch0Position;

	/// <summary>
	/// Ring buffer of recent pan steps, each already multiplied by inertiaMultiplier;
	/// GetInertiaTraslation averages it on release.
	/// </summary>
	private Vector3[] vectorsForInertia;

	private int currentIndex;

	/// <summary>
	/// True while pinch or scroll input is active. It suppresses release inertia and limit
	/// recovery, and on the first frame without zoom input it rebases the drag origin.
	/// </summary>
	private bool wasZooming;

	private float stationaryCounter;

	private Vector3 initialTouchPosition;

	private Vector3 inertiaTraslation;

	private float timeCounter;

	private Vector3 transitionTargetPosition;

	private float transitionTime;

	private float transitionT;

	private Vector3 transitionOriginalPosition;

	[Header("Zoom")]
	[Tooltip("Zoom speed multiplier")]
	public float zoomSpeed = 20f;

	[Tooltip("Min zoom distance")]
	public float minZoom = 5f;

	[Tooltip("Max zoom distance")]
	public float maxZoom = 20f;

	[Tooltip("Max allowed zoom over limit")]
	public float zoomLimitsOffset = 0.2f;

	[Tooltip("Zoom progress to start appliying a spring effect so it's get difficulty to move when we are near limits")]
	public float zoomSpringUmbral = 0.3f;

	private Camera cameraTarget;

	private List<AbstractCameraBounds.BoundsSegment> boundSegments = new List<AbstractCameraBounds.BoundsSegment>();

	private AbstractCameraBounds cameraBounds;

	public float followBorderSpeedMultiplier = 3f;

	/// <summary>
	/// Low-pass filtered translation; with smooth 10 at 60 fps it moves about 16% toward the new
	/// target each frame.
	/// </summary>
	private Vector3 targetTraslation;

	/// <summary>
	/// Screen positions are multiplied by this before ScreenPointToRay in GetHit(Vector2).
	/// </summary>
	public float screenResolutionChangerMultiplier = 1f;

	public bool CanMove
	{
		get;
		private set;
	}

	public bool CanZoom
	{
		get;
		private set;
	}

	public bool IsMoving
	{
		get;
		private set;
	}

	public bool IsTransitionActive
	{
		get;
		private set;
	}

	public static event Action<RTSCamera> OnZoom;

	private void Awake()
	{
		oldTouch0Position = Input.mousePosition;
		// At 60 fps, 0.1 / (1/60) rounds up to 6 slots.
		int capacity = Mathf.CeilToInt(RTSCamera.TIME_TO_READ_INERTIA / 0.0166666675f);
		vectorsForInertia = new Vector3[capacity];
		bool flag = true;
		CanZoom = flag;
		CanMove = flag;
	}

	private void Start()
	{
		UpdateAndCacheSegments();
	}

	public void Initialize()
	{
		cameraTarget = ScreenResolutionChanger.RtCamera;
	}

	private void OnDestroy()
	{
		// The event is static and shared by all instances, so destroying any camera removes every
		// subscriber.
		RTSCamera.OnZoom = null;
	}

	private void Update()
	{
		if (!IsTransitionActive)
		{
			if (followMouse)
			{
				FollowMouseUpdateMethod();
			}
			else
			{
				RTSUpdateMethod();
			}
		}
		else
		{
			TransitionUpdateMethod();
		}
	}

	/// <summary>
	/// Gizmos lines show only when called from a gizmo drawing callback.
	/// </summary>
	private void DrawBoundSegments()
	{
		foreach (AbstractCameraBounds.BoundsSegment current in boundSegments)
		{
			Gizmos.DrawLine(current.pointA, current.pointB);
		}
	}

	public void ToggleCamera(bool _movement, bool _zoom)
	{
		// Inertia is cleared only when the movement permission actually changes.
		if (CanMove != _movement)
		{
			CanMove = _movement;
			ClearInertia();
		}
		CanZoom = _zoom;
	}

	/// <summary>
	/// _newPosition is the focus point. The camera goes behind it along its forward axis, at a
	/// distance lerped from minZoom to maxZoom; with 5 and 20, a progress of 0.5 gives 12.5. A
	/// _time of 0 jumps there without a bounds clamp, and any other value starts a transition.
	/// </summary>
	public void GoTo(Vector3 _newPosition, float _zoomProgress, float _time = 0f)
	{
		ClearInertia();
		Vector3 backward = base.transform.forward * -1f;
		Vector3 minZoomPosition = _newPosition + backward * minZoom;
		Vector3 maxZoomPosition = _newPosition + backward * maxZoom;
		transitionTargetPosition = Vector3.Lerp(minZoomPosition, maxZoomPosition, _zoomProgress);
		if (_time == 0f)
		{
			base.transform.position = transitionTargetPosition;
		}
		else
		{
			IsTransitionActive = true;
			transitionT = 0f;
			transitionTime = _time;
			transitionOriginalPosition = base.transform.position;
		}
	}

	public Vector3 GetFloorPosition()
	{
		Vector3 result = Vector3.zero;
		GetHit(base.transform.position, out result);
		return result;
	}

	/// <summary>
	/// Call this again whenever the bounds shape changes, because BoundsClamp reads only the cached
	/// copy.
	/// </summary>
	public void UpdateAndCacheSegments()
	{
		if (cameraBounds == null)
		{
			cameraBounds = base.GetComponent<AbstractCameraBounds>();
		}
		if (cameraBounds != null)
		{
			boundSegments.Clear();
			boundSegments.AddRange(cameraBounds.GetBoundsSegments());
			cameraBounds.PlaceCameraInsideShape();
		}
		else
		{
			base.enabled = false;
		}
	}

	private void RTSUpdateMethod()
	{
		int touchCount = Input.touchCount;
		Vector3 translation = Vector3.zero;
		Vector3 position = Vector3.zero;
		// position stays zero when button 0 is not held; on the release frame that zero is also
		// used as the rebase value.
		if (Input.GetMouseButton(0))
		{
			position = Input.mousePosition;
		}
		if (Input.GetMouseButtonDown(0))
		{
			IsMoving = false;
			oldTouch0Position = position;
			initialTouchPosition = position;
			ClearInertia();
		}
		// A release right after zooming yields no inertia.
		if (Input.GetMouseButtonUp(0) && !wasZooming)
		{
			inertiaTraslation = GetInertiaTraslation();
		}
		// A zoom step is applied only on frames where both fingers moved, but inertia is cleared
		// on every two-finger frame.
		if (touchCount == 2 && CanZoom)
		{
			Touch touch = Input.touches[0];
			Touch touch2 = Input.touches[1];
			if (touch.phase == TouchPhase.Moved && touch2.phase == TouchPhase.Moved)
			{
				Vector3 touch0LastPosition = touch.position - touch.deltaPosition;
				Vector3 touch1LastPosition = touch2.position - touch2.deltaPosition;
				translation = ZoomTraslation(touch.position, touch2.position, touch0LastPosition, touch1LastPosition);
				translation = ZoomClamp(translation);
				if (RTSCamera.OnZoom != null)
				{
					RTSCamera.OnZoom(this);
				}
			}
			ClearInertia();
			wasZooming = true;
		}
		else
		{
			Vector2 mouseScrollDelta = Input.mouseScrollDelta;
			if (mouseScrollDelta.magnitude > 0f && CanZoom)
			{
				translation = ZoomTraslation(Input.mouseScrollDelta);
				translation = ZoomClamp(translation);
				ClearInertia();
				wasZooming = true;
				if (RTSCamera.OnZoom != null)
				{
					RTSCamera.OnZoom(this);
				}
			}
			else
			{
				if (wasZooming)
				{
					wasZooming = false;
					oldTouch0Position = position;
				}
				bool isPanning = touchCount == 1 && Input.touches[0].phase == TouchPhase.Moved;
				// In the editor a mouse drag also pans when there are no touches.
				isPanning |= (Application.isEditor && touchCount == 0 && Input.GetMouseButton(0));
				isPanning &= CanMove;
				if (isPanning)
				{
					if (!IsMoving)
					{
						Vector3 panFromPress = PixelPerfectPanTraslation(position, initialTouchPosition);
						if (panFromPress.sqrMagnitude > umbralToStartMoving)
						{
							IsMoving = true;
						}
					}
					if (IsMoving)
					{
						translation = PixelPerfectPanTraslation(position, oldTouch0Position);
						oldTouch0Position = position;
						// Once 0.1 s of samples has built up, the buffer restarts, so inertia
						// reflects only the latest stretch of the drag.
						if (timeCounter >= RTSCamera.TIME_TO_READ_INERTIA)
						{
							ClearInertia();
						}
						vectorsForInertia[currentIndex] = translation * inertiaMultiplier;
						currentIndex = (currentIndex + 1) % vectorsForInertia.Length;
						timeCounter += Time.deltaTime;
					}
					else
					{
						translation = Vector3.zero;
					}
					stationaryCounter = 0f;
				}
				else if (!isPanning && touchCount == 1 && Input.touches[0].phase == TouchPhase.Stationary)
				{
					stationaryCounter += Time.deltaTime;
					if (stationaryCounter >= RTSCamera.TIME_TO_CLEAR_INERTIA_IF_STATIONARY)
					{
						ClearInertia();
						stationaryCounter = 0f;
					}
				}
			}
		}
		if (!wasZooming)
		{
			float normalizedZoomProgress = GetNormalizedZoomProgress();
			// Pushes back toward the zoom range in proportion to the overshoot: a progress of 1.1
			// at dt 0.016 moves 0.1 × 0.016 × 100 = 0.16 units forward, and a negative progress
			// moves backward.
			if (normalizedZoomProgress > 1f)
			{
				translation += base.transform.forward * (normalizedZoomProgress - 1f) * Time.deltaTime * RTSCamera.ZOOM_OUTOFLIMITS_RECOVER_SPEED;
			}
			else if (normalizedZoomProgress < 0f)
			{
				translation += base.transform.forward * normalizedZoomProgress * Time.deltaTime * RTSCamera.ZOOM_OUTOFLIMITS_RECOVER_SPEED;
			}
		}
		// Inertia applies only while the button is up and decays each frame; with 0.9 it falls to
		// about 35% after 10 frames.
		if (!Input.GetMouseButton(0))
		{
			translation += inertiaTraslation;
			inertiaTraslation *= inertiaReduction;
		}
		targetTraslation = Vector3.Lerp(targetTraslation, translation, Time.deltaTime * smooth);
		translation = targetTraslation;
		Vector3 _leftOver = Vector3.zero;
		AbstractCameraBounds.BoundsSegment _intersectionSegment = null;
		// The clamped part is applied first, then the slide, so BordersSlide measures from the
		// camera's new position.
		if (translation.sqrMagnitude > 0f)
		{
			translation = BoundsClamp(translation, ref _leftOver, ref _intersectionSegment);
			if (_leftOver != Vector3.zero)
			{
				base.transform.position += translation;
				translation = BordersSlide(_leftOver, _intersectionSegment);
				base.transform.position += translation;
			}
			else
			{
				base.transform.position += translation;
			}
		}
	}

	/// <summary>
	/// Eases by the curve value and moves only by the difference from the current position, clamped
	/// by bounds. Touching a border ends the transition at once; otherwise it ends when the curve
	/// value reaches 1, so transitionCurve must reach 1.
	/// </summary>
	private void TransitionUpdateMethod()
	{
		float time = transitionCurve.Evaluate(transitionT);
		Vector3 transitionPosition = Vector3.Lerp(transitionOriginalPosition, transitionTargetPosition, time);
		Vector3 translation = transitionPosition - base.transform.position;
		Vector3 _leftOver = Vector3.zero;
		AbstractCameraBounds.BoundsSegment _intersectionSegment = null;
		translation = BoundsClamp(translation, ref _leftOver, ref _intersectionSegment);
		base.transform.position += translation;
		transitionT += Time.deltaTime / transitionTime;
		if (_intersectionSegment != null)
		{
			time = 1f;
		}
		if (time >= 1f)
		{
			IsTransitionActive = false;
			// Rebasing the drag origin keeps the next drag from jumping by the distance the
			// transition covered.
			oldTouch0Position = Input.mousePosition;
			if (RTSCamera.OnZoom != null)
			{
				RTSCamera.OnZoom(this);
			}
		}
	}

	private void FollowMouseUpdateMethod()
	{
		// Edge scrolling: the distance past each threshold in viewport units becomes the pan
		// speed. Viewport y maps to local z, which is then rotated into world space and flattened
		// onto the ground plane.
		Vector3 viewportPoint = cameraTarget.ScreenToViewportPoint(Input.mousePosition);
		Rect rect = normalizedFollowMouseBorder;
		float rightThreshold = rect.width;
		float leftThreshold = 1f - rect.width;
		float topThreshold = rect.height;
		float bottomThreshold = 1f - rect.height;
		float panX = 0f;
		float panZ = 0f;
		if (viewportPoint.x > rightThreshold)
		{
			panX = viewportPoint.x - rightThreshold;
		}
		else if (viewportPoint.x < leftThreshold)
		{
			panX = viewportPoint.x - leftThreshold;
		}
		if (viewportPoint.y > topThreshold)
		{
			panZ = viewportPoint.y - topThreshold;
		}
		else if (viewportPoint.y < bottomThreshold)
		{
			panZ = viewportPoint.y - bottomThreshold;
		}
		Vector3 viewportPan = new Vector3(panX, 0f, panZ);
		Vector3 translation = cameraTarget.transform.TransformDirection(viewportPan);
		translation *= followBorderSpeedMultiplier;
		translation.y = 0f;
		Vector3 _leftOver = Vector3.zero;
		AbstractCameraBounds.BoundsSegment _intersectionSegment = null;
		translation = BoundsClamp(translation, ref _leftOver, ref _intersectionSegment);
		base.transform.position += translation;
		if (_leftOver != Vector3.zero)
		{
			translation = BordersSlide(_leftOver, _intersectionSegment);
			base.transform.position += translation;
		}
	}

	/// <summary>
	/// Raycasts both screen points to the ground and negates their difference, so the ground point
	/// under the finger stays under it. It returns zero if either ray misses.
	/// </summary>
	private Vector3 PixelPerfectPanTraslation(Vector2 _currentPosition, Vector2 _lastPosition)
	{
		Vector3 currentHit;
		Vector3 lastHit;
		if (GetHit(_lastPosition, out lastHit) && GetHit(_currentPosition, out currentHit))
		{
			Vector3 result = currentHit - lastHit;
			result *= -1f;
			result.y = 0f;
			return result;
		}
		return Vector3.zero;
	}

	/// <summary>
	/// A positive span change (fingers spreading) moves the camera along the ray through the
	/// current midpoint. The midpoint's own motion is added as a pan.
	/// </summary>
	private Vector3 ZoomTraslation(Vector2 touch0CurrentPosition, Vector2 touch1CurrentPosition, Vector2 touch0LastPosition, Vector2 touch1LastPosition)
	{
		if (cameraTarget == null)
		{
			return Vector3.zero;
		}
		Vector3 translation = Vector3.zero;
		GetHit(touch0CurrentPosition, out Vector3 hit);
		GetHit(touch1CurrentPosition, out Vector3 hit2);
		GetHit(touch0LastPosition, out Vector3 hit3);
		GetHit(touch1LastPosition, out Vector3 hit4);
		Vector3 currentSpan = hit - hit2;
		Vector3 lastSpan = hit3 - hit4;
		float zoomDelta = currentSpan.magnitude - lastSpan.magnitude;
		zoomDelta = ClampZoomDelta(zoomDelta);
		Vector2 currentMidpoint = (touch1CurrentPosition + touch0CurrentPosition) / 2f;
		Vector3 direction = cameraTarget.ScreenPointToRay(currentMidpoint).direction;
		translation = direction * zoomDelta * zoomSpeed * Time.deltaTime;
		Vector2 lastMidpoint = (touch1LastPosition + touch0LastPosition) / 2f;
		translation += PixelPerfectPanTraslation(currentMidpoint, lastMidpoint);
		return translation;
	}

	/// <summary>
	/// Scroll zoom uses half of zoomSpeed and moves along the ray under the mouse.
	/// </summary>
	private Vector3 ZoomTraslation(Vector2 scrollDelta)
	{
		if (cameraTarget == null)
		{
			return Vector3.zero;
		}
		Vector3 translation = Vector3.zero;
		float zoomDelta = scrollDelta.y;
		zoomDelta = ClampZoomDelta(zoomDelta);
		Vector3 direction = cameraTarget.ScreenPointToRay(Input.mousePosition).direction;
		translation = direction * zoomDelta * Time.deltaTime * (zoomSpeed / 2f);
		return translation;
	}

	/// <summary>
	/// Averages only the non-zero samples; for example, (0.07,0,0) and (0.05,0,0) average to 0.06
	/// and are kept, while 0.01 would be dropped.
	/// </summary>
	private Vector3 GetInertiaTraslation()
	{
		Vector3 result = Vector3.zero;
		Vector3 sum = Vector3.zero;
		int count = 0;
		for (int i = 0; i < vectorsForInertia.Length; i++)
		{
			Vector3 sample = vectorsForInertia[i];
			if (sample != Vector3.zero && sample.sqrMagnitude > 1E-06f)
			{
				sum += sample;
				count++;
			}
		}
		if (count > 0)
		{
			result = sum / (float)count;
			if (result.magnitude < RTSCamera.INERTIA_MAGNITUDE_UMBRAL)
			{
				result = Vector3.zero;
			}
		}
		return result;
	}

	/// <summary>
	/// Scales zoom motion by zoomSpringCurve near the limits. With the defaults (offset 0.2, umbral
	/// 0.3), zooming in at progress 0 evaluates the curve at 0.667 and at -0.2 at 0; zooming out at
	/// progress 1 evaluates it at 0.667. Any other motion evaluates it at 1.
	/// </summary>
	private Vector3 ZoomClamp(Vector3 _traslation)
	{
		Vector3 result = _traslation;
		float normalizedZoomProgress = GetNormalizedZoomProgress();
		Vector3 localTranslation = base.transform.InverseTransformDirection(_traslation);
		float time = 1f;
		if (localTranslation.z > 0f && normalizedZoomProgress + zoomLimitsOffset <= zoomSpringUmbral)
		{
			time = (normalizedZoomProgress + zoomLimitsOffset) / zoomSpringUmbral;
		}
		else if (localTranslation.z < 0f && normalizedZoomProgress + zoomLimitsOffset >= 1f - zoomSpringUmbral)
		{
			time = (1f - normalizedZoomProgress + zoomLimitsOffset) / zoomSpringUmbral;
		}
		result *= zoomSpringCurve.Evaluate(time);
		return result;
	}

	/// <summary>
	/// Works on the XZ plane and restores y at the end. It tests each segment where the cross of
	/// the translation with the segment direction has positive y, and picks the nearest
	/// intersection along the motion line. It clips only if that point lies before the motion's
	/// end, and reports the remainder and the segment.
	/// </summary>
	public Vector3 BoundsClamp(Vector3 _traslation, ref Vector3 _leftOver, ref AbstractCameraBounds.BoundsSegment _intersectionSegment)
	{
		float y = _traslation.y;
		_traslation.y = 0f;
		Vector3 clampedTranslation = _traslation;
		float minSqrDistance = float.MaxValue;
		Vector3 nearestIntersection = Vector3.zero;
		Vector3 flatPosition = new Vector3(base.transform.position.x, 0f, base.transform.position.z);
		AbstractCameraBounds.BoundsSegment boundsSegment = null;
		for (int i = 0; i < boundSegments.Count; i++)
		{
			AbstractCameraBounds.BoundsSegment segment = boundSegments[i];
			Vector3 cross = Vector3.Cross(_traslation, segment.Direction);
			if (cross.y > 0f)
			{
				Vector3 intersection = Vector3.zero;
				if (segment.LineLineIntersection(out intersection, flatPosition, _traslation))
				{
					float sqrMagnitude = (intersection - flatPosition).sqrMagnitude;
					if (sqrMagnitude < minSqrDistance)
					{
						minSqrDistance = sqrMagnitude;
						nearestIntersection = intersection;
						boundsSegment = segment;
					}
				}
			}
		}
		if (nearestIntersection != Vector3.zero && Vector3.Cross(boundsSegment.Direction, nearestIntersection - (flatPosition + clampedTranslation)).y > 0f)
		{
			clampedTranslation = nearestIntersection - flatPosition;
			_leftOver = _traslation - clampedTranslation;
			_intersectionSegment = boundsSegment;
		}
		clampedTranslation.y = y;
		return clampedTranslation;
	}

	private float ClampZoomDelta(float _originalDelta)
	{
		// Keeps the sign and caps the magnitude: -9 becomes -6 and 3 stays 3.
		float sign = Mathf.Sign(_originalDelta);
		float clampedMagnitude = Mathf.Clamp(Mathf.Abs(_originalDelta), 0f, RTSCamera.MAX_ZOOM_DELTA);
		return clampedMagnitude * sign;
	}

	/// <summary>
	/// Projects the leftover motion onto the hit segment. If that slide turns into the next segment
	/// (checked first) or the previous one, the slide is cut at that segment's endpoint nearer to
	/// the camera, when the cross test places the endpoint before the slide's end.
	/// </summary>
	private Vector3 BordersSlide(Vector3 _traslationLeftOver, AbstractCameraBounds.BoundsSegment _intersectionSegment)
	{
		Vector3 slide = Vector3.zero;
		Vector3 flatPosition = base.transform.position;
		flatPosition.y = 0f;
		float y = _traslationLeftOver.y;
		_traslationLeftOver.y = 0f;
		slide = Vector3.Project(_traslationLeftOver, _intersectionSegment.Direction);
		slide.y = 0f;
		AbstractCameraBounds.BoundsSegment boundsSegment = null;
		Vector3 nearestEndpoint = Vector3.zero;
		if (Vector3.Cross(slide, _intersectionSegment.Next.Direction).y > 0f)
		{
			boundsSegment = _intersectionSegment.Next;
		}
		else if (Vector3.Cross(slide, _intersectionSegment.Previous.Direction).y > 0f)
		{
			boundsSegment = _intersectionSegment.Previous;
		}
		if (boundsSegment != null)
		{
			float sqrDistanceA = Vector3.SqrMagnitude(boundsSegment.pointA - flatPosition);
			float sqrDistanceB = Vector3.SqrMagnitude(boundsSegment.pointB - flatPosition);
			if (sqrDistanceA < sqrDistanceB)
			{
				nearestEndpoint = boundsSegment.pointA;
			}
			else
			{
				nearestEndpoint = boundsSegment.pointB;
			}
			if (Vector3.Cross(boundsSegment.Direction, nearestEndpoint - (flatPosition + slide)).y > 0f)
			{
				slide = nearestEndpoint - flatPosition;
			}
		}
		slide.y = y;
		return slide;
	}

	/// <summary>
	/// Casts along forward to the ground at distance d and returns (d - minZoom) / (maxZoom -
	/// minZoom). With 5 and 20, d = 12.5 gives 0.5, and values outside 0 to 1 mean the camera is
	/// past a limit.
	/// </summary>
	public float GetNormalizedZoomProgress()
	{
		float result = 0f;
		Vector3 backward = base.transform.forward * -1f;
		Vector3 _hit = Vector3.zero;
		GetHit(base.transform.position, out _hit);
		Vector3 minZoomPosition = _hit + backward * minZoom;
		Vector3 maxZoomPosition = _hit + backward * maxZoom;
		Vector3 localMinZoomPosition = base.transform.InverseTransformPoint(minZoomPosition);
		float magnitude = (minZoomPosition - maxZoomPosition).magnitude;
		result = localMinZoomPosition.z / magnitude;
		return result;
	}

	/// <summary>
	/// Returns false with a zero point if cameraTarget is unset or the ray misses.
	/// </summary>
	private bool GetHit(Vector2 screenPosition, out Vector3 _hit)
	{
		bool result = false;
		_hit = Vector3.zero;
		if (cameraTarget == null)
		{
			return result;
		}
		Ray ray = cameraTarget.ScreenPointToRay(screenPosition * screenResolutionChangerMultiplier);
		RaycastHit raycastHit = default(RaycastHit);
		if (Physics.Raycast(ray, out raycastHit, RTSCamera.RAYCAST_MAX_DISTANCE, layerMask))
		{
			result = true;
			_hit = raycastHit.point;
		}
		return result;
	}

	/// <summary>
	/// Casts from a world point along the camera's forward axis, not through a screen pixel.
	/// </summary>
	private bool GetHit(Vector3 worldPosition, out Vector3 _hit)
	{
		bool result = false;
		Ray ray = new Ray(worldPosition, base.transform.forward);
		RaycastHit raycastHit = default(RaycastHit);
		_hit = Vector3.zero;
		if (Physics.Raycast(ray, out raycastHit, RTSCamera.RAYCAST_MAX_DISTANCE, layerMask))
		{
			result = true;
			_hit = raycastHit.point;
		}
		return result;
	}

	/// <summary>
	/// Resets the ring index, the read timer, every stored sample and the active inertia together.
	/// </summary>
	private void ClearInertia()
	{
		currentIndex = 0;
		timeCounter = 0f;
		for (int i = 0; i < vectorsForInertia.Length; i++)
		{
			vectorsForInertia[i] = Vector3.zero;
		}
		inertiaTraslation = Vector3.zero;
	}

	/// <summary>
	/// The half-height is tan(fov/2) × near × _yReduction, and the width follows the pixel aspect
	/// ratio. For fov 60, near 0.3 at 1920×1080, this gives about ±0.173 by ±0.308, centred on
	/// zero.
	/// </summary>
	private Rect NearPlaneDimensions(Camera cam, float _xReduction, float _yReduction)
	{
		Rect result = default(Rect);
		float nearClipPlane = cam.nearClipPlane;
		float halfFov = cam.fieldOfView * 0.5f;
		halfFov *= Mathf.Deg2Rad;
		float halfHeight = Mathf.Tan(halfFov) * nearClipPlane * _yReduction;
		float halfWidth = halfHeight / (float)cam.pixelHeight * (float)cam.pixelWidth * _xReduction;
		result.xMin = 0f - halfWidth;
		result.xMax = halfWidth;
		result.yMin = 0f - halfHeight;
		result.yMax = halfHeight;
		return result;
	}
}
