using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using GeneralDelegates;


public class SetCanvasBounds : MonoBehaviour {

	public RectTransform panel; // The panel that we want to change bounds for

    private const bool GLOBAL_TEST_MODE = false;
    public bool testModeEnabled = false; // by defalut no
	public float testHorizontalMargin = 40; // Horizontal Safe Area Margin; default is 40px
	public float testBottomMargin = 40; // Default is 40px; = 5% of Screen Height (800px)
	Rect lastSafeArea = new Rect(0.0f, 0.0f, 0.0f, 0.0f);

	public UnityEngine.UI.CanvasScaler canvasScaler; // Will change its values for design matching screen size to be similar to previous crosspromo iPHONEX phone certification

	private const float iPHONEX_CANVAS_WIDTH_REFERENCE = 3090.0f; // Canvas is 1536 technically, but we upsale a factor of 2.01 to fix SP-29055
	
    private void Awake()
    {
		// GLOBAL TEST OVERRIDE
		testModeEnabled = false;

        // DEFAULT BEHAVIOUR: test mode enabled only from editor
        if (!Application.isEditor)
			testModeEnabled = false;

		// Off iPhone, or when the safe rect has no left or bottom margin, this component removes
		// itself before touching the scaler.
		if (!MustbeApplied())
		{
			Destroy(this);
			return; // No need to execute code bellow
		}

		if (canvasScaler != null)
		{
			// Only the reference width is replaced; the scaler's reference height is kept as it
			// was.
			canvasScaler.referenceResolution = new Vector2(iPHONEX_CANVAS_WIDTH_REFERENCE, canvasScaler.referenceResolution.y);
		}

		return;
	}

	/// <summary>
	/// Soft test checking for the existance of safe area, available only for apple devices (so far)
	/// If no safe are reported, that will return false
	/// </summary>
	/// <returns></returns>
	private bool MustbeApplied()
	{
		// Are we forcing script to be executed?
		if (testModeEnabled)
			return true;

		// Not that stuff needs to be applied then
		bool isSafeAreaKnownToApply = false;
		// Every other platform reports no safe area, so the component is removed there.
		if ( Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Rect safe_area = GetSafeArea();
			// Consider script to be applied only if there is an margin in originX or originY
			if (safe_area.x > 0 || safe_area.y > 0)
				isSafeAreaKnownToApply = true;
		}
		return isSafeAreaKnownToApply;
	}

	/// <summary>
	/// Return an un-rotated rectangle of screen space, representing an area to which all GUI should be constrained
	/// in order to avoid conflicts with mobile annotations like the notch, rounded corners etc/
	/// </summary>
	/// <returns></returns>
	private Rect GetSafeArea()
	{
		if (!testModeEnabled)
			return Screen.safeArea;

		// A test margin has been setup; 
		var originX = testHorizontalMargin;
		var originY = testBottomMargin;
		// Width loses both side margins but height loses only the bottom one, so the rect runs to
		// the top edge. Example: 1125x2436 screen with 40px margins gives x=40, y=40, w=1045,
		// h=2396.
		var width = Screen.width - (testHorizontalMargin * 2);
		var height = Screen.height - (testBottomMargin); // top height is 0

		Rect constrain = new Rect(originX, originY , width, height);

		return constrain;
	}

	private void ApplySafeArea(Rect area)
	{
		// EL PANEL PARA EL TOOLTIP
		Vector2 anchorMin = area.position;
		// Anchors are screen fractions, so the far corner is origin plus size. With the example
		// above, anchorMax = (1085/1125, 2436/2436) = (0.964, 1.0).
		Vector2 anchorMax = area.position + area.size;
		anchorMin.x /= Screen.width;
		anchorMin.y /= Screen.height;
		anchorMax.x /= Screen.width;
		anchorMax.y /= Screen.height;

        this.panel.anchorMin = anchorMin;
        this.panel.anchorMax = anchorMax;

		// TOOLTIPS
		Tooltip.LeftMargin = area.x;
		// Left and right tooltip margins match because the safe rect is horizontally symmetric.
		Tooltip.RigthMargin = area.x;
		Tooltip.TopMargin = 0;
		Tooltip.BottomhMargin = area.y;

		lastSafeArea = area;
	}

	void Update()
    {
		Rect safeArea = GetSafeArea();
		// Anchors and tooltip margins are rewritten only when the rect changes, not every frame.
		if (safeArea != lastSafeArea)
			ApplySafeArea(safeArea);
		
	}
    
}
