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

	private static readonly float RAYCAST_MAX_DISTANCE = 100f;

	private static readonly float TIME_TO_CLEAR_INERTIA_IF_STATIONARY = 0.05f;

	private static readonly float ZOOM_OUTOFLIMITS_RECOVER_SPEED = 100f;

	private static readonly float INERTIA_MAGNITUDE_UMBRAL = 0.02f;

	private static readonly float MAX_ZOOM_DELTA = 6f;

	[Header("Follow Mouse Mode")]
	public bool followMouse;

	public Rect normalizedFollowMouseBorder;

	[Header("Movement")]
	[Tooltip("Speed at which intertia is reduced")]
	public float inertiaReduction = 0.9f;

	[Tooltip("Multiplier applied to each stored traslation for inertia")]
	public float inertiaMultiplier = 0.7f;

	private static readonly float TIME_TO_READ_INERTIA = 0.1f;

	[Tooltip("SQR Umbral in world units used to know when we have started to move. TAP VS DRAG")]
	public float umbralToStartMoving = 0.0005f;

	public float smooth = 10f;

	private Vector3 oldTouch0Position;

	private Vector3[] vectorsForInertia;

	private int currentIndex;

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

	private Vector3 targetTraslation;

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
		// Ring buffer sized for TIME_TO_READ_INERTIA at 60 fps: 0.1 / 0.01667 rounds up to 6 slots
		// of recent drag steps.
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
		// Clears every subscriber of the static event, including those registered by other
		// RTSCamera instances, so destroying one camera silences OnZoom for all.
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

	private void DrawBoundSegments()
	{
		foreach (AbstractCameraBounds.BoundsSegment current in boundSegments)
		{
			Gizmos.DrawLine(current.pointA, current.pointB);
		}
	}

	public void ToggleCamera(bool _movement, bool _zoom)
	{
		if (CanMove != _movement)
		{
			CanMove = _movement;
			ClearInertia();
		}
		CanZoom = _zoom;
	}

	public void GoTo(Vector3 _newPosition, float _zoomProgress, float _time = 0f)
	{
		ClearInertia();
		// Backs away from the focus point along the view direction; zoom progress 0 lands at
		// minZoom, 1 at maxZoom, in between is a straight lerp.
		Vector3 a = base.transform.forward * -1f;
		Vector3 b = _newPosition + a * minZoom;
		Vector3 b2 = _newPosition + a * maxZoom;
		transitionTargetPosition = Vector3.Lerp(b, b2, _zoomProgress);
		// A zero time teleports at once; any other value starts an eased transition that runs each
		// frame instead of normal input.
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

	public void UpdateAndCacheSegments()
	{
		// Bounds are looked up once and cached; without a bounds component the camera disables
		// itself, since BoundsClamp would have no segments to stop it.
		if (cameraBounds == null)
		{
			cameraBounds = base.GetComponent<AbstractCameraBounds>();
		}
		if (cameraBounds != null)
		{
			boundSegments.Clear();
			boundSegments.AddRange(cameraBounds.GetBoundsSegments());
			// Called after the segments are refreshed so the camera starts inside the new shape
			// rather than being clamped against stale edges.
			cameraBounds.PlaceCameraInsideShape();
		}
		else
		{
			base.enabled = false;
		}
	}

	/// <summary>
	/// Order matters: zoom input wins over panning, out-of-range zoom is pulled back only when not
	/// zooming, inertia is added only while released, then the total is smoothed and clamped to the
	/// borders.
	/// </summary>
	private void RTSUpdateMethod()
	{
		int num = Input.touchCount;
		Vector3 vector = Vector3.zero;
		Vector3 position = Vector3.zero;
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
		// Inertia is captured on release only if the gesture was a drag, so letting go after a
		// pinch does not fling the map.
		if (Input.GetMouseButtonUp(0) && !wasZooming)
		{
			inertiaTraslation = GetInertiaTraslation();
		}
		if (num == 2 && CanZoom)
		{
			Touch touch = Input.touches[0];
			Touch touch2 = Input.touches[1];
			if (touch.phase == TouchPhase.Moved && touch2.phase == TouchPhase.Moved)
			{
				// Previous finger positions are rebuilt from this frame's delta, giving the pinch
				// distance change between two frames.
				Vector3 position2 = touch.position - touch.deltaPosition;
				Vector3 position3 = touch2.position - touch2.deltaPosition;
				vector = ZoomTraslation(touch.position, touch2.position, position2, position3);
				vector = ZoomClamp(vector);
				if (RTSCamera.OnZoom != null)
				{
					RTSCamera.OnZoom(this);
				}
			}
			// Any two-finger frame cancels stored drag inertia, even when the fingers did not
			// move.
			ClearInertia();
			wasZooming = true;
		}
		else
		{
			Vector2 mouseScrollDelta = Input.mouseScrollDelta;
			if (mouseScrollDelta.magnitude > 0f && CanZoom)
			{
				vector = ZoomTraslation(Input.mouseScrollDelta);
				vector = ZoomClamp(vector);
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
					// Rebases the drag origin after a zoom so the first pan frame does not jump by
					// the distance moved during the pinch.
					oldTouch0Position = position;
				}
				bool flag = num == 1 && Input.touches[0].phase == TouchPhase.Moved;
				// In the editor a held mouse stands in for a single touch.
				flag |= (Application.isEditor && num == 0 && Input.GetMouseButton(0));
				flag &= CanMove;
				if (flag)
				{
					if (!IsMoving)
					{
						// Tap versus drag: movement starts only once the ground offset from the
						// press point exceeds umbralToStartMoving, compared squared.
						Vector3 b = PixelPerfectPanTraslation(position, initialTouchPosition);
						if (b.sqrMagnitude > umbralToStartMoving)
						{
							IsMoving = true;
						}
					}
					if (IsMoving)
					{
						vector = PixelPerfectPanTraslation(position, oldTouch0Position);
						oldTouch0Position = position;
						// Samples older than TIME_TO_READ_INERTIA are dropped so the fling
						// reflects only the latest tenth of a second of motion.
						if (timeCounter >= RTSCamera.TIME_TO_READ_INERTIA)
						{
							ClearInertia();
						}
						vectorsForInertia[currentIndex] = vector * inertiaMultiplier;
						currentIndex = (currentIndex + 1) % vectorsForInertia.Length;
						timeCounter += Time.deltaTime;
					}
					else
					{
						vector = Vector3.zero;
					}
					stationaryCounter = 0f;
				}
				else if (!flag && num == 1 && Input.touches[0].phase == TouchPhase.Stationary)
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
			// Progress outside 0..1 means the spring let the camera overshoot; it is pushed back
			// along forward at a speed proportional to the overshoot.
			if (normalizedZoomProgress > 1f)
			{
				vector += base.transform.forward * (normalizedZoomProgress - 1f) * Time.deltaTime * RTSCamera.ZOOM_OUTOFLIMITS_RECOVER_SPEED;
			}
			else if (normalizedZoomProgress < 0f)
			{
				vector += base.transform.forward * normalizedZoomProgress * Time.deltaTime * RTSCamera.ZOOM_OUTOFLIMITS_RECOVER_SPEED;
			}
		}
		if (!Input.GetMouseButton(0))
		{
			vector += inertiaTraslation;
			inertiaTraslation *= inertiaReduction;
		}
		// Frame-rate-dependent exponential smoothing; with smooth 10 at 60 fps about 17% of the
		// gap is closed each frame.
		targetTraslation = Vector3.Lerp(targetTraslation, vector, Time.deltaTime * smooth);
		vector = targetTraslation;
		Vector3 _leftOver = Vector3.zero;
		AbstractCameraBounds.BoundsSegment _intersectionSegment = null;
		if (vector.sqrMagnitude > 0f)
		{
			vector = BoundsClamp(vector, ref _leftOver, ref _intersectionSegment);
			// On hitting a border the camera moves up to the edge first, then spends the rest
			// sliding along it.
			if (_leftOver != Vector3.zero)
			{
				base.transform.position += vector;
				vector = BordersSlide(_leftOver, _intersectionSegment);
				base.transform.position += vector;
			}
			else
			{
				base.transform.position += vector;
			}
		}
	}

	private void TransitionUpdateMethod()
	{
		float time = transitionCurve.Evaluate(transitionT);
		Vector3 b = Vector3.Lerp(transitionOriginalPosition, transitionTargetPosition, time);
		Vector3 a = b - base.transform.position;
		Vector3 _leftOver = Vector3.zero;
		AbstractCameraBounds.BoundsSegment _intersectionSegment = null;
		a = BoundsClamp(a, ref _leftOver, ref _intersectionSegment);
		base.transform.position += a;
		// transitionT is advanced after sampling, so the first frame evaluates the curve at 0.
		transitionT += Time.deltaTime / transitionTime;
		// Touching a border ends the transition early rather than pushing against the edge
		// forever.
		if (_intersectionSegment != null)
		{
			time = 1f;
		}
		if (time >= 1f)
		{
			IsTransitionActive = false;
			oldTouch0Position = Input.mousePosition;
			if (RTSCamera.OnZoom != null)
			{
				RTSCamera.OnZoom(this);
			}
		}
	}

	private void FollowMouseUpdateMethod()
	{
		Vector3 vector = cameraTarget.ScreenToViewportPoint(Input.mousePosition);
		Rect rect = normalizedFollowMouseBorder;
		float num = rect.width;
		// Width and height act as inner thresholds; the opposite threshold is mirrored, e.g. width
		// 0.9 pans right beyond 0.9 and left below 0.1.
		float num2 = 1f - rect.width;
		float num3 = rect.height;
		float num4 = 1f - rect.height;
		float num5 = 0f;
		float num6 = 0f;
		if (vector.x > num)
		{
			num5 = vector.x - num;
		}
		else if (vector.x < num2)
		{
			num5 = vector.x - num2;
		}
		if (vector.y > num3)
		{
			num6 = vector.y - num3;
		}
		else if (vector.y < num4)
		{
			num6 = vector.y - num4;
		}
		Vector3 vector2 = new Vector3(num5, 0f, num6);
		Vector3 vector3 = cameraTarget.transform.TransformDirection(vector2);
		vector3 *= followBorderSpeedMultiplier;
		// Flattened so edge panning never changes camera height.
		vector3.y = 0f;
		Vector3 _leftOver = Vector3.zero;
		AbstractCameraBounds.BoundsSegment _intersectionSegment = null;
		vector3 = BoundsClamp(vector3, ref _leftOver, ref _intersectionSegment);
		base.transform.position += vector3;
		if (_leftOver != Vector3.zero)
		{
			vector3 = BordersSlide(_leftOver, _intersectionSegment);
			base.transform.position += vector3;
		}
	}

	/// <summary>
	/// Both screen points are projected onto the ground so the map stays under the finger; if
	/// either ray misses nothing moves.
	/// </summary>
	private Vector3 PixelPerfectPanTraslation(Vector2 _currentPosition, Vector2 _lastPosition)
	{
		Vector3 a;
		Vector3 b;
		if (GetHit(_lastPosition, out b) && GetHit(_currentPosition, out a))
		{
			Vector3 result = a - b;
			// Inverted because the camera moves opposite to the drag.
			result *= -1f;
			result.y = 0f;
			return result;
		}
		return Vector3.zero;
	}

	private Vector3 ZoomTraslation(Vector2 touch0CurrentPosition, Vector2 touch1CurrentPosition, Vector2 touch0LastPosition, Vector2 touch1LastPosition)
	{
		if (cameraTarget == null)
		{
			return Vector3.zero;
		}
		Vector3 a = Vector3.zero;
		GetHit(touch0CurrentPosition, out Vector3 hit);
		GetHit(touch1CurrentPosition, out Vector3 hit2);
		GetHit(touch0LastPosition, out Vector3 hit3);
		GetHit(touch1LastPosition, out Vector3 hit4);
		Vector3 a2 = hit - hit2;
		Vector3 b = hit3 - hit4;
		float num = a2.magnitude - b.magnitude;
		num = ClampZoomDelta(num);
		Vector2 vector = (touch1CurrentPosition + touch0CurrentPosition) / 2f;
		Vector3 direction = cameraTarget.ScreenPointToRay(vector).direction;
		a = direction * num * zoomSpeed * Time.deltaTime;
		Vector2 vector2 = (touch1LastPosition + touch0LastPosition) / 2f;
		// Adds the pan of the pinch midpoint so two-finger gestures also scroll.
		a += PixelPerfectPanTraslation(vector, vector2);
		return a;
	}

	private Vector3 ZoomTraslation(Vector2 scrollDelta)
	{
		if (cameraTarget == null)
		{
			return Vector3.zero;
		}
		Vector3 a = Vector3.zero;
		float num = scrollDelta.y;
		num = ClampZoomDelta(num);
		Vector3 direction = cameraTarget.ScreenPointToRay(Input.mousePosition).direction;
		a = direction * num * Time.deltaTime * (zoomSpeed / 2f);
		return a;
	}

	private Vector3 GetInertiaTraslation()
	{
		Vector3 result = Vector3.zero;
		Vector3 a = Vector3.zero;
		int num = 0;
		for (int i = 0; i < vectorsForInertia.Length; i++)
		{
			Vector3 b = vectorsForInertia[i];
			// Empty slots are skipped so a short drag is averaged only over frames that actually
			// moved.
			if (b != Vector3.zero && b.sqrMagnitude > 1E-06f)
			{
				a += b;
				num++;
			}
		}
		if (num > 0)
		{
			result = a / (float)num;
			if (result.magnitude < RTSCamera.INERTIA_MAGNITUDE_UMBRAL)
			{
				result = Vector3.zero;
			}
		}
		return result;
	}

	/// <summary>
	/// Inside zoomSpringUmbral of either limit, progress is remapped to a curve time that damps
	/// motion toward that limit; elsewhere the curve is evaluated at 1.
	/// </summary>
	private Vector3 ZoomClamp(Vector3 _traslation)
	{
		Vector3 result = _traslation;
		float normalizedZoomProgress = GetNormalizedZoomProgress();
		Vector3 vector = base.transform.InverseTransformDirection(_traslation);
		float time = 1f;
		if (vector.z > 0f && normalizedZoomProgress + zoomLimitsOffset <= zoomSpringUmbral)
		{
			time = (normalizedZoomProgress + zoomLimitsOffset) / zoomSpringUmbral;
		}
		else if (vector.z < 0f && normalizedZoomProgress + zoomLimitsOffset >= 1f - zoomSpringUmbral)
		{
			time = (1f - normalizedZoomProgress + zoomLimitsOffset) / zoomSpringUmbral;
		}
		result *= zoomSpringCurve.Evaluate(time);
		return result;
	}

	/// <summary>
	/// Works on the XZ plane; the nearest crossed segment whose cross product marks it as being
	/// approached limits the move, and the rest is returned in _leftOver.
	/// </summary>
	public Vector3 BoundsClamp(Vector3 _traslation, ref Vector3 _leftOver, ref AbstractCameraBounds.BoundsSegment _intersectionSegment)
	{
		float y = _traslation.y;
		_traslation.y = 0f;
		Vector3 vector = _traslation;
		float num = 3.40282347E+38f;
		Vector3 vector2 = Vector3.zero;
		Vector3 vector3 = new Vector3(base.transform.position.x, 0f, base.transform.position.z);
		AbstractCameraBounds.BoundsSegment boundsSegment = null;
		for (int i = 0; i < boundSegments.Count; i++)
		{
			AbstractCameraBounds.BoundsSegment boundsSegment2 = boundSegments[i];
			Vector3 vector4 = Vector3.Cross(_traslation, boundsSegment2.Direction);
			if (vector4.y > 0f)
			{
				Vector3 vector5 = Vector3.zero;
				if (boundsSegment2.LineLineIntersection(out vector5, vector3, _traslation))
				{
					float sqrMagnitude = (vector5 - vector3).sqrMagnitude;
					if (sqrMagnitude < num)
					{
						num = sqrMagnitude;
						vector2 = vector5;
						boundsSegment = boundsSegment2;
					}
				}
			}
		}
		// A zero intersection point is treated as no hit, so a crossing exactly at the world
		// origin is ignored.
		if (vector2 != Vector3.zero && Vector3.Cross(boundsSegment.Direction, vector2 - (vector3 + vector)).y > 0f)
		{
			vector = vector2 - vector3;
			_leftOver = _traslation - vector;
			_intersectionSegment = boundsSegment;
		}
		vector.y = y;
		return vector;
	}

	private float ClampZoomDelta(float _originalDelta)
	{
		float num = Mathf.Sign(_originalDelta);
		float num2 = Mathf.Clamp(Mathf.Abs(_originalDelta), 0f, RTSCamera.MAX_ZOOM_DELTA);
		return num2 * num;
	}

	/// <summary>
	/// Projects the blocked movement onto the struck edge and, when heading into a neighbouring
	/// segment, stops at that segment's nearest endpoint so corners are not cut.
	/// </summary>
	private Vector3 BordersSlide(Vector3 _traslationLeftOver, AbstractCameraBounds.BoundsSegment _intersectionSegment)
	{
		Vector3 vector = Vector3.zero;
		Vector3 vector2 = base.transform.position;
		vector2.y = 0f;
		float y = _traslationLeftOver.y;
		_traslationLeftOver.y = 0f;
		vector = Vector3.Project(_traslationLeftOver, _intersectionSegment.Direction);
		vector.y = 0f;
		AbstractCameraBounds.BoundsSegment boundsSegment = null;
		Vector3 vector3 = Vector3.zero;
		if (Vector3.Cross(vector, _intersectionSegment.Next.Direction).y > 0f)
		{
			boundsSegment = _intersectionSegment.Next;
		}
		else if (Vector3.Cross(vector, _intersectionSegment.Previous.Direction).y > 0f)
		{
			boundsSegment = _intersectionSegment.Previous;
		}
		if (boundsSegment != null)
		{
			float sqrMagnitude = Vector3.SqrMagnitude(boundsSegment.pointA - vector2);
			float sqrMagnitude2 = Vector3.SqrMagnitude(boundsSegment.pointB - vector2);
			if (sqrMagnitude < sqrMagnitude2)
			{
				vector3 = boundsSegment.pointA;
			}
			else
			{
				vector3 = boundsSegment.pointB;
			}
			if (Vector3.Cross(boundsSegment.Direction, vector3 - (vector2 + vector)).y > 0f)
			{
				Vector3 vector4 = vector3 - vector2;
				vector = vector4;
			}
		}
		vector.y = y;
		return vector;
	}

	/// <summary>
	/// 0 at minZoom distance above the ground hit, 1 at maxZoom; values outside mean the camera is
	/// beyond a limit.
	/// </summary>
	public float GetNormalizedZoomProgress()
	{
		float result = 0f;
		Vector3 vector = base.transform.forward * -1f;
		Vector3 _hit = Vector3.zero;
		GetHit(base.transform.position, out _hit);
		Vector3 a = _hit + vector * minZoom;
		Vector3 b = _hit + vector * maxZoom;
		Vector3 vector2 = base.transform.InverseTransformPoint(a);
		float magnitude = (a - b).magnitude;
		result = vector2.z / magnitude;
		return result;
	}

	private bool GetHit(Vector2 screenPosition, out Vector3 _hit)
	{
		bool result = false;
		_hit = Vector3.zero;
		if (cameraTarget == null)
		{
			return result;
		}
		// Screen coordinates are rescaled for the render-texture camera before casting.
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
	/// Casts from the camera position along its forward vector; returns zero when no ground is hit
	/// within 100 units.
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

	private Rect NearPlaneDimensions(Camera cam, float _xReduction, float _yReduction)
	{
		Rect result = default(Rect);
		float nearClipPlane = cam.nearClipPlane;
		float num = cam.fieldOfView * 0.5f;
		num *= 0.0174532924f;
		float num2 = Mathf.Tan(num) * nearClipPlane * _yReduction;
		float num3 = num2 / (float)cam.pixelHeight * (float)cam.pixelWidth * _xReduction;
		result.xMin = 0f - num3;
		result.xMax = num3;
		result.yMin = 0f - num2;
		result.yMax = num2;
		return result;
	}
}
