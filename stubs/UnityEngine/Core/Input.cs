// Stand-in for the Unity engine's Input (UnityEngine) with Touch, TouchPhase, KeyCode and the location service: a
// headless player has no touches, no keys down, and the mouse at the origin with its buttons up
// unless a test taps the screen (Tap): the left button goes down at that point in the next frame and up in the one after;
// a key pressed by a caller (PressKey) goes down in the next frame and up in the one after the same way. A tap a test
// makes on a control ends with the finger lifted: EndTap makes GetMouseButtonUp(0) hold during the next frame, as the
// engine reports it in the frame a tap ends. No touches unless a test swipes the screen (Swipe): one finger touches
// down, moves and lifts over the frames that follow. A test's mouse drag (Drag) holds the left button down from one
// screen point and moves it to another over the frames that follow, releasing it in the frame after. The location service is the device's GPS: it reports the position
// the setting UNITY_DEVICE_LOCATION names ("latitude,longitude" in degrees, e.g. "40.4168,-3.7038"), running from Start
// to Stop; with the setting unset (or not a position) the player has not allowed it and it stays stopped.
using System;
using System.Globalization;

namespace UnityEngine
{
	public static class Input
	{
		static readonly LocationService s_Location = new LocationService();
		static int s_ButtonUpFrame = -1;

		static Vector3 s_TapPosition;
		static int s_TapFrame = -1;

		/// <summary>Stand-in only: a test's tap on the screen at this point, seen by the next frame.</summary>
		public static void Tap(Vector3 screenPosition)
		{
			s_TapPosition = screenPosition;
			s_TapFrame = Time.frameCount + 1;
		}

		static KeyCode s_Key;
		static int s_KeyFrame = -1;

		/// <summary>Stand-in only: a press of the key, down in the next frame and up in the one after.</summary>
		public static void PressKey(KeyCode key)
		{
			s_Key = key;
			s_KeyFrame = Time.frameCount + 1;
		}

		internal static void ResetTap()
		{
			s_TapFrame = -1;
			s_KeyFrame = -1;
			s_ButtonUpFrame = -1;
			s_SwipeFrame = -1;
			s_DragFrame = -1;
		}

		public static Vector3 mousePosition { get { int step; return Dragged(out step) ? Vector3.Lerp(s_DragFrom, s_DragTo, (float)step / s_DragSteps) : s_TapFrame >= 0 ? s_TapPosition : Vector3.zero; } }
		public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
		public static int touchCount { get { return touches.Length; } }
		public static Touch[] touches
		{
			get
			{
				Touch touch;
				return SwipeTouch(out touch) ? new[] { touch } : new Touch[0];
			}
		}
		public static bool touchPressureSupported { get { return false; } }
		public static bool simulateMouseWithTouches { get; set; } = true;
		public static LocationService location { get { return s_Location; } }

		public static Touch GetTouch(int index) { return index < touchCount ? touches[index] : default(Touch); }
		public static bool GetMouseButton(int button) { int step; return button == 0 && (Time.frameCount == s_TapFrame || Dragged(out step) && step <= s_DragSteps); }
		public static bool GetMouseButtonDown(int button) { int step; return button == 0 && (Time.frameCount == s_TapFrame || Dragged(out step) && step == 0); }
		public static bool GetMouseButtonUp(int button) { int step; return button == 0 && (Time.frameCount == s_TapFrame + 1 || Time.frameCount == s_ButtonUpFrame || Dragged(out step) && step > s_DragSteps); }
		public static bool GetKey(KeyCode key) { return key == s_Key && Time.frameCount == s_KeyFrame; }
		public static bool GetKeyDown(KeyCode key) { return key == s_Key && Time.frameCount == s_KeyFrame; }
		public static bool GetKeyDown(string name) { return false; }
		public static bool GetKeyUp(KeyCode key) { return key == s_Key && Time.frameCount == s_KeyFrame + 1; }
		public static float GetAxis(string axisName) { return 0f; }

		/// <summary>Stand-in only: the finger that tapped lifts; the next frame sees the mouse button released.</summary>
		public static void EndTap() { s_ButtonUpFrame = Time.frameCount + 1; }

		static Vector3 s_DragFrom, s_DragTo;
		static int s_DragFrame = -1, s_DragSteps;

		/// <summary>Stand-in only: a test's mouse drag: the left button goes down at one screen point in the next frame,
		/// moves to the other in equal steps over the given frames held down, and is released there in the frame after.</summary>
		public static void Drag(Vector3 from, Vector3 to, int frames)
		{
			s_DragFrom = from;
			s_DragTo = to;
			s_DragSteps = Mathf.Max(1, frames);
			s_DragFrame = Time.frameCount + 1;
		}

		/// <summary>Whether the drag's button is down or just released in this frame, and its step (0 the press, past
		/// the steps the release).</summary>
		static bool Dragged(out int step)
		{
			return GestureStep(s_DragFrame, s_DragSteps, out step);
		}

		/// <summary>The step in this frame of a test's gesture (a drag, a swipe) that starts in the given frame and moves
		/// over the given steps: 0 its start, past the steps its end; false before it starts or after it ended.</summary>
		static bool GestureStep(int start, int steps, out int step)
		{
			step = Time.frameCount - start;
			return start >= 0 && step >= 0 && step <= steps + 1;
		}

		static Vector2 s_SwipeFrom, s_SwipeTo;
		static int s_SwipeFrame = -1, s_SwipeSteps;

		/// <summary>Stand-in only: a test's finger swipes the screen from one point to another: it touches down in the
		/// next frame, moves there in equal steps over the given frames and lifts in the frame after.</summary>
		public static void Swipe(Vector2 from, Vector2 to, int frames)
		{
			s_SwipeFrom = from;
			s_SwipeTo = to;
			s_SwipeSteps = Mathf.Max(1, frames);
			s_SwipeFrame = Time.frameCount + 1;
		}

		/// <summary>The swiping finger's touch in this frame, if it is on the screen.</summary>
		static bool SwipeTouch(out Touch touch)
		{
			touch = default(Touch);
			int step;
			if (!GestureStep(s_SwipeFrame, s_SwipeSteps, out step))
				return false;
			Vector2 delta = (s_SwipeTo - s_SwipeFrom) / s_SwipeSteps;
			touch.position = s_SwipeFrom + delta * Mathf.Min(step, s_SwipeSteps);
			touch.deltaPosition = step == 0 || step > s_SwipeSteps ? Vector2.zero : delta;
			touch.phase = step == 0 ? TouchPhase.Began : step > s_SwipeSteps ? TouchPhase.Ended : TouchPhase.Moved;
			return true;
		}
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }

	public struct LocationInfo
	{
		public float latitude { get; internal set; }
		public float longitude { get; internal set; }
	}

	public class LocationService
	{
		/// <summary>The setting naming the device's position, "latitude,longitude".</summary>
		public const string PositionVariable = "UNITY_DEVICE_LOCATION";

		bool m_Started;

		/// <summary>The position the setting names, if it names one.</summary>
		static bool Position(out LocationInfo info)
		{
			info = default(LocationInfo);
			string[] parts = (Environment.GetEnvironmentVariable(PositionVariable) ?? string.Empty).Split(',');
			float latitude, longitude;
			if (parts.Length != 2
				|| !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
				|| !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude))
				return false;
			info.latitude = latitude;
			info.longitude = longitude;
			return true;
		}

		public bool isEnabledByUser { get { LocationInfo info; return Position(out info); } }
		public LocationServiceStatus status { get { return m_Started && isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Stopped; } }
		public LocationInfo lastData { get { LocationInfo info; return status == LocationServiceStatus.Running && Position(out info) ? info : default(LocationInfo); } }
		public void Start() { m_Started = true; }
		public void Stop() { m_Started = false; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}
}
