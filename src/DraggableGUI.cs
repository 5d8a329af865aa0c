/*
 * Base component for on-screen IMGUI windows that stack and avoid overlapping one another. Every
 * instance registers itself in a shared static list on Awake. OnEnable runs Init, which resets the
 * drag offset, nudges the window away from the others and raises it above them in depth. The first
 * enable also blocks camera drag and zoom. OnGUI draws the title and then the content, which
 * subclasses extend using the toggle and tick helpers. FindAndEnable opens a window by object
 * name, looking first among registered windows, then in the scene, then in Resources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region DraggableGUI

[ExecuteInEditMode]
public class DraggableGUI : MonoBehaviour {

	#region Variables

	// Public //
	#region Layout
	[System.Serializable]
	public class DraggableLayout {
		/// <summary>
		/// Window width and height are fractions of the screen size: 0.25 of a 1920-pixel screen
		/// gives 480 pixels. xOffset and yOffset are the pixel start position before the drag
		/// offset is added.
		/// </summary>
		public float wNorm = 0.25f;
		public float hNorm = 0.65f;
		public float xOffset = 15.0f;
		public float yOffset = 50.0f;
		/// <summary>
		/// Number of pixels that GetRect keeps between the window and the screen edges when it
		/// clamps the start position.
		/// </summary>
		public float dragBuffer = 25.0f;

		public float titleScale = 1.25f;
		/// <summary>
		/// Toggle edge length as a fraction of screen width: 0.025 on a 1920-pixel screen gives
		/// 48-pixel square buttons.
		/// </summary>
		public float toggleSize = 0.025f;
	}
	#endregion

	#region Delegate
	/// <summary>
	/// Receives the index and new state of a pressed toggle and returns the state DrawToggle should
	/// report, so returning the given state accepts the change.
	/// </summary>
	public delegate bool ToggleCallback(int index, bool state);
	#endregion

	public int Depth {
		get{ return depth; }
		set { depth = value; }
	}

	[SerializeField]
	protected GUISkin skin;
	[SerializeField]
	private int fontSize = 14; 
	[SerializeField]
	private DraggableLayout layout = new DraggableLayout();
	[SerializeField]
	private string title = "DRAGGABLE GUI";
	[SerializeField]
	private int depth;

	public Vector2 Offset {
		get{ return offset; }
	}

	/// <summary>
	/// Inner width of currentRect minus the box style's left and right padding, taken from the
	/// assigned skin or else from the active GUI skin.
	/// </summary>
	public float Width {
		get {
			int buffer = 0;
			if( skin != null ) {
				buffer = skin.box.padding.left + skin.box.padding.right;
			}
			else {
				buffer = GUI.skin.box.padding.left + GUI.skin.box.padding.right;
			}
			return currentRect.width - buffer;
		}
	}
	
	// Private/Protected //
	private static GameObject dragObj = null;
	/// <summary>
	/// Shared by all instances and ordered by PutOnTop, with the most recently raised window last.
	/// </summary>
	private static List<DraggableGUI> allWindows = new List<DraggableGUI>();
	private static List<DraggableGUI> dragCandidates = new List<DraggableGUI>();
	
	private bool isDragging = false;
	private bool isBlocked = false;
	/// <summary>
	/// Records whether this window has added itself to BlockInputHelperForWindows' shared count, so
	/// each window moves that count by at most one.
	/// </summary>
	private bool isBlockingWindow = false;

	private Vector2 offset = Vector2.zero;
	private Vector3 lastPos = Vector3.zero;
	
	/// <summary>
	/// Lets Init block camera input only on the first enable, not on later ones.
	/// </summary>
	private bool firstOpen = true;
	private int originalFontSize;
	/// <summary>
	/// Camera move and zoom settings saved when blocking, so unblocking can restore them.
	/// </summary>
	private bool origCameraDrag = true;
	private bool origCameraZoom = true;
	
	private Rect rectDrag = Rect.zero;
	private Rect currentRect = Rect.zero;

	#endregion

	#region Awake/Start/Update
	private void OnEnable() {
		Init();

		if( skin == null ) {
			originalFontSize = GUI.skin.button.fontSize;
		}
	}

	protected virtual void Awake() {
		allWindows.Add(this);
	}

	protected virtual void OnDestroy() {
		allWindows.Remove(this);
	}
	#endregion

	#region Init
	/// <summary>
	/// Clearing the offset means each enable starts from the layout position before
	/// CheckForCollisions moves the window.
	/// </summary>
	protected virtual void Init() {
		offset = Vector2.zero;
		if( firstOpen ) {
			firstOpen = false;
			BlockDrag(true);
		}
		CheckForCollisions();
		PutOnTop();
	}

	protected virtual void DrawTitle() {
		GUILayout.Label("<b>"+title+"</b>", GUILayout.Height(GUI.skin.label.fontSize * layout.titleScale));
	}

	/// <summary>
	/// Subclasses draw their controls after this, which resets GUI.enabled and GUI.color that
	/// earlier drawing may have changed.
	/// </summary>
	protected virtual void DrawContent() {
		// set back to normal
		GUI.enabled = true;
		GUI.color = Color.white;
	}
	#endregion

	#region Update
	private void Update() {
		OnUpdate();
	}

	protected virtual void OnUpdate() { }

	/// <summary>
	/// Draws the window each GUI pass while it is enabled: its title, then its content.
	/// </summary>
	private void OnGUI() {
		DrawTitle();
		DrawContent();
	}
	#endregion

	#region Control
	/// <summary>
	/// Draws a square button that flips the state when clicked. It uses the skin's toggleOn and
	/// toggleOff styles, or a plain button showing x for on when a style is missing. FindStyle is
	/// called on skin, so a skin must be assigned. Returns the new state, or the callback's answer
	/// when the state changed.
	/// </summary>
	protected bool DrawToggle(bool state, string title = null, float fixedWidth = 0f, int index = 0, ToggleCallback callback = null, bool addHorizontal = false) {
		if( addHorizontal ) {
			GUILayout.BeginHorizontal();
		}
		
		float toggleSize = Screen.width * layout.toggleSize;
		GUILayoutOption[] sizeOptions = new GUILayoutOption[2] { GUILayout.Width(toggleSize), GUILayout.Height(toggleSize) };
		GUIStyle toggleOnStyle = skin.FindStyle("toggleOn");
		GUIStyle toggleOffStyle = skin.FindStyle("toggleOff");
		
		bool alteredState = state;
		if(state) {
			if( toggleOnStyle != null ) {
				if( GUILayout.Button(string.Empty, toggleOnStyle, sizeOptions) ) {
					alteredState = !state;
				}
			}
			else if(GUILayout.Button("x", sizeOptions) ) {
				alteredState = !state;
			}
		}
		else {
			if( toggleOffStyle != null ) {
				if( GUILayout.Button(string.Empty, toggleOffStyle, sizeOptions) ) {
					alteredState = !state;
				}
			}
			else if(GUILayout.Button(string.Empty, sizeOptions) ) {
				alteredState = !state;
			}
		}

		// check for null or empty title
		if( !string.IsNullOrEmpty(title) ) {
			GUILayout.Space(toggleSize * 0.2f);
			// The alignment is set on the shared skin, so it must be restored after the label is
			// drawn.
			TextAnchor tempAlign = GUI.skin.label.alignment;
			GUI.skin.label.alignment = TextAnchor.MiddleLeft;
			if( fixedWidth > 0f ) {
				GUILayout.Label(title, GUILayout.Width(Screen.width * fixedWidth));
			}
			else {
				GUILayout.Label(title);
			}
			GUI.skin.label.alignment = tempAlign;
		}

		if( alteredState != state && callback != null ) {
			// One (or more) of the toggles was pressed. Call the callback with the new index / state value
			// The callback/owner can do something with these values, returning the new value, PLEASE make sure to return the state if nothing changed
			alteredState = callback(index, alteredState); 
		}

		if( addHorizontal ) {
			GUILayout.EndHorizontal();
		}
		
		return alteredState;
	}

	// useful inside toggle label to show what it stands for
	protected void DrawTick(bool state) {
		// Scales fontSize to screen width against an 800-pixel base: 14 on a 1600-pixel screen
		// gives 28.
		int size = Mathf.RoundToInt(fontSize * Screen.width / 800f);
		int startSize = GUI.skin.label.fontSize;
		GUI.skin.label.fontSize = size;
		GUILayoutOption[] sizeOptions = new GUILayoutOption[1] { GUILayout.Width(GUI.skin.label.fontSize) };
		GUILayout.Label("☐", sizeOptions);
		if( state ) {
			// Negative space pulls the check mark back over the box glyph so the two overlap, and
			// the space afterwards restores the layout width.
			GUILayout.Space(-size*1.05f);
			GUI.color = Color.green;
			GUILayout.Label("✓", sizeOptions);
			GUI.color = Color.white;
			GUILayout.Space(-size*0.05f);
		}
		GUI.skin.label.fontSize = startSize;
	}
	#endregion

	#region Drag Control
	private void BeginDrag() {
		dragObj = gameObject;
		isDragging = true;
		lastPos = Input.mousePosition;
		PutOnTop();
		BlockDrag(true);
	}

	private void BlockDrag(bool block) {
		// Only a change of state has an effect, so repeated calls with the same value neither
		// double the shared counter nor overwrite the saved camera settings.
		if( isBlocked != block ) {
			if( block ) {
				if(!isBlockingWindow) {
					isBlockingWindow = true;
					BlockInputHelperForWindows.blockingWindowsOpened++;
				}

				if( CameraBehaviour.Instance != null && CameraBehaviour.Instance.RtsCamera != null ) {
					origCameraDrag = CameraBehaviour.Instance.RtsCamera.CanMove;
					origCameraZoom = CameraBehaviour.Instance.RtsCamera.CanZoom;
					CameraBehaviour.Instance.ToggleDrag(false);
					CameraBehaviour.Instance.ToggleZoom(false);
				}
			}
			else {
				isDragging = false;
				dragObj = null;

				if(isBlockingWindow) {
					isBlockingWindow = false;
					BlockInputHelperForWindows.blockingWindowsOpened--;
				}

				if( CameraBehaviour.Instance != null && CameraBehaviour.Instance.RtsCamera != null ) {
					CameraBehaviour.Instance.ToggleDrag(origCameraDrag);
					CameraBehaviour.Instance.ToggleZoom(origCameraZoom);
				}
			}
			isBlocked = block;
		}
	}
	#endregion
	
	#region Rect Control
	/// <summary>
	/// Builds the window rect from the layout and the drag offset. Any correction is written back
	/// into offset, so it persists. Example: startX 2000 on a 1920 screen with buffer 25 exceeds
	/// 1895 by 105, so both offset.x and startX drop by 105.
	/// </summary>
	private Rect GetRect(float ww) {
		float buffer = layout.dragBuffer;
		float startX = layout.xOffset + offset.x;
		float startY = layout.yOffset + offset.y;

		float width = Screen.width * layout.wNorm;
		float height = Screen.height * layout.hNorm;
		float borderMinX = -(width - ww - buffer);
		float borderMaxX = Screen.width - buffer;
		float borderMinY = -buffer;
		float borderMaxY = Screen.height - buffer;

		// CHECK BORDER
		if(startX < borderMinX) {
			float diff = startX - borderMinX;
			offset.x -= diff;
			startX -= diff;
		}
		else if(startX > borderMaxX) {
			float diff = startX - borderMaxX;
			offset.x -= diff;
			startX -= diff;
		}

		if(startY < borderMinY) {
			float diff = startY - borderMinY;
			offset.y -= diff;
			startY -= diff;
		}
		else if(startY > borderMaxY) {
			float diff = startY - borderMaxY;
			offset.y -= diff;
			startY -= diff;
		}

		return new Rect(startX, startY, width, height);
	}

	private void CheckForCollisions() {
		bool done = false;
		// This local is the step size, while this.offset refers to the field.
		float offset = 60.0f;
		int count = 0;

		// Shifts the window diagonally 60 pixels past any other window within three quarters of a
		// window width horizontally and 59 pixels vertically. Passes repeat until none overlap or
		// 20 have run.
		while(!done && count < 20) {
			count++;
			done = true;
			for(int i = 0; i < allWindows.Count; i++) {
				if(allWindows[i] != this) {
					Vector2 diffVec = allWindows[i].Offset - this.offset;
					float diffX = Mathf.Abs(diffVec.x), diffY = Mathf.Abs(diffVec.y);
					if(diffX < (layout.wNorm * Screen.width * 0.75f) && diffY < (offset-1)) {
						this.offset = allWindows[i].Offset + new Vector2(offset, offset);
						done = false;
					}
				}
			}
		}
	}
	#endregion
	
	#region Depth
	/// <summary>
	/// Sorts the other windows by descending Depth, appends this one, then renumbers them 0, -1, -2
	/// and so on, so this window ends with the lowest Depth.
	/// </summary>
	private void PutOnTop() {
		allWindows.Remove(this);
		if( allWindows.Count > 1 ) { 
			allWindows.Sort(
				delegate(DraggableGUI a, DraggableGUI b) {
					return b.Depth - a.Depth;
				}
			);
		}

		allWindows.Add(this);
		for(int i = 0; i < allWindows.Count; i++) {
			allWindows[i].Depth = -i;
		}
	}
	#endregion

	/// <summary>
	/// Enables and raises every registered window with this name. Only when none match does it
	/// search the scene, and after that it instantiates a Resources prefab and renames the clone so
	/// later lookups find it. Returns whether any window was enabled.
	/// </summary>
	public static bool FindAndEnable(string objName) {
		bool found = false;
		
		// search open windows
		if( !string.IsNullOrEmpty(objName) ) {
			for(int i = 0; i < allWindows.Count; i++) {
				if( allWindows[i].gameObject.name == objName ) {
					allWindows[i].enabled = true;
					found = true;
					allWindows[i].PutOnTop();
				}
			}
			
			if( !found ) {
				// check scene
				GameObject testObj = GameObject.Find(objName);
				if( testObj != null ) {
					DraggableGUI npcUI = testObj.GetComponent<DraggableGUI>();
					if( npcUI != null ) {
						npcUI.enabled = true;
						found = true;
						npcUI.PutOnTop();
					}
				}
			}
			
			if( !found ) {
				UnityEngine.Object load = Resources.Load(objName);
				if( load != null ) {
					GameObject newObj = (GameObject)GameObject.Instantiate(load);
					DraggableGUI npcUI = newObj.GetComponent<DraggableGUI>();
					
					newObj.name = objName;
					
					if(npcUI != null) {
						npcUI.enabled = true;
						found = true;

						npcUI.PutOnTop();
					}
				}
			}
		}
		
		return found;
	}
}

#endregion
