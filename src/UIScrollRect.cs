using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The UIScrollRect component reads a list of UIScrollerItems to display scrolling content in a performant way.
/// </summary>
public class UIScrollRect : UIBehaviour
{
    #region Constants
    private const string k_scrollWheelAxis = "Mouse ScrollWheel";
    private const float k_minViewportSize = 5f;
    private const float k_smallestFit = 0.1f;
    private const float k_largestFit = 100f;
    private const float k_smallestItem = 5f;
    private const float k_rezeroThreshold = 32768f;
    #endregion

    #region Enumerations
    /// <summary>
    /// Describes the orientation of the scroll rect
    /// </summary>
    public enum ScrollerType
    {
        Horizontal = 0,
        Vertical = 1
    }

    /// <summary>
    /// Describes a way in which we can automatically scale the items to fit the viewport
    /// </summary>
    public enum ItemScalingMode
    {
        None = 0,
        KeepAspectRatio = 1,
        BreakAspectRatio = 2,
        Scale = 3
    }

    /// <summary>
    /// In the event that we have a short list with no movement, we need to know where to align the list
    /// </summary>
    public enum ShortAlignment
    {
        LeftOrTop = 0,
        Middle = 1,
        RightOrBottom = 2
    }
    #endregion

    #region Classes
    /// <summary>
    /// This block holds the components of the UIScrollRect
    /// </summary>
    [System.Serializable]
    public class ScrollerComponentsBlock
    {
        /// <summary>
        /// The viewport is another layer in the hierachy that typically holds the mask and the content
        /// </summary>
        public RectTransform m_viewport;

        /// <summary>
        /// If content is masked then this is a reference to the masked layer
        /// </summary>
        public RectTransform m_maskRect;

        /// <summary>
        /// This is the layer holding all of the UIScrollRect items
        /// </summary>
        public RectTransform m_content;

        public ScrollerComponentsBlock() { }
        public ScrollerComponentsBlock(RectTransform viewport, RectTransform mask, RectTransform content)
        {
            m_viewport = viewport;
            m_maskRect = mask;
            m_content = content;
        }
    }

    /// <summary>
    /// It's difficult to have one set of default values for an autoscroll that works well on both large and small viewports
    /// because each of these parameters is impacted by viewport dimensions and other params such as itemBuffer. The
    /// following definitions illustrate the actions of each autoscroll parameter so that you can adjust individual items

    /// If I increase or decrease the autoscroll force then the acceleration towards the target is altered and
    /// therefore how quickly it gets there.

    /// If the autoscroll force is decreased then it will also take the target longer to "breakaway" after reaching
    /// the Near limit.
    /// </summary>
    [System.Serializable]
    public class AutoscrollBlock
    {
        /// <summary>
        /// This determines how quickly the scroller accelerates and moves towards the target.
        /// This forces decreases once we are "Near" to the target
        /// </summary>
        [Range(100f, 100000f)]
        [Tooltip("This determines how quickly the scroller accelerates and moves towards the target. This forces decreases once we are \"Near\" to the target")]
        public float m_autoscrollForce = 5000f;

        /// <summary>
        /// If we are less than this number of pixels away then we consider ourselves "Near" the target.
        /// </summary>
        [Range(10, 400)]
        [Tooltip("If we are less than this number of pixels away then we consider ourselves \"Near\" the target.")]
        public float m_autoscrollNearLimit = 100f;

        /// <summary>
        /// If we are "Near" the target then this extra damping force is applied to the scroll speed.
        /// </summary>
        [Range(0.05f, 1f)]
        [Tooltip("If we are \"Near\" the target then this extra damping force is applied to the scroll speed.")]
        public float m_autoscrollNearDamping = 0.2f;

        /// <summary>
        /// If an autoscroll target is this distance (or greater) from either end of the item buffer then the
        /// scroller will snap the focus to that point.
        /// Setting this value to zero disables the snapping.
        /// </summary>
        [Range(0, 400)]
        [Tooltip("If an autoscroll target is this distance (or greater) from either end of the item buffer then the scroller " +
            "will snap the focus to that point. Setting this value to zero disables the snapping.")]
        public int m_autoscrollTeleportThresh = 100;
    }

    /// <summary>
    /// This block contains advanced properties of the UIScrollRect
    /// </summary>
    [System.Serializable]
    public class ScrollerAdvancedBlock
    {
        /// <summary>
        /// This is the number of items drawn outside of the scroll rect on either side. Increasing this number
        /// makes the scroller more expensive to draw but gives you more frames to dynamically load content before
        /// an item becomes visible.
        /// 
        /// NOTE: You may also want to set a higher item padding if you are using dynamically resized items
        /// </summary>
        [Range(1, 10)]
        [Tooltip("This is the number of items drawn outside of the scroll rect on either side. Increasing this number " +
                 "makes the scroller more expensive to draw but gives you more frames to dynamically load content before " +
                 "an item becomes visible. NOTE: You may also want to set a higher item padding if you are using dynamically " +
                 "resized items")]
        public int m_itemBuffer = 1;

        /// <summary>
        /// Once the scroller has been dragged this distance the content canvas group will stop blocking raycasts.
        /// This is in order to prevent users from accidentally activating buttons when they try to scroll. Buttons
        /// become enabled again when the scroller is released.
        /// </summary>
        [Range(1f, 250f)]
        [Tooltip("Once the scroller has been dragged this distance the content canvas group will stop blocking raycasts. " +
                 "This is in order to prevent users from accidentally activating buttons when they try to scroll. Buttons " +
                 "become enabled again when the scroller is released.")]
        public float m_dragDisableThreshold = 40f;

        /// <summary>
        /// Sets the form of movement behaviour at the extents of the scroller
        /// </summary>
        public UnityEngine.UI.ScrollRect.MovementType m_movementType = ScrollRect.MovementType.Elastic;

        /// <summary>
        /// If the content shoots past the bounds of the scroller, we can set an elastic buffer distance
        /// </summary>
        public float m_elasticBuffer = 150f;

        /// <summary>
        /// Controls the elasticity of the scroller
        /// </summary>
        public float m_elasticConstant = 10f;

        /// <summary>
        /// Controls the inertia of the scroller
        /// </summary>
        public bool m_inertia = true;

        /// <summary>
        /// Controls the deceleration of the scroller when the user is no longer dragging
        /// </summary>
        public float m_decelerationRate = 0.135f;

        /// <summary>
        /// The sensitivity of the scroller with regard to dragging
        /// </summary>
        public float m_scrollSensitivity = 1f;

        /// <summary>
        /// The sensitivity of the scroll wheel
        /// </summary>
        public float m_scrollWheelSensitivity = 20f;

        /// <summary>
        /// Many users report that they encounter issues where the scroll rect does not appear to support padding
        /// or other on awake behaviours. This is because unity components can impact the scroller immediately on awake
        /// (ie the content size fitter is not finished its inital run until later),
        /// this option performs the first call to setup at the end of the frame.
        /// </summary>
        [Tooltip("Enabling this flag will make the startup slightly slower but it can fix common issues caused by Content Size " +
            "Fitters and other scripts that might change the dimensions of the scroll area on awake.")]
        public bool m_setupAtEndOfFrame = true;

        /// <summary>
        /// Seconds for the UIScrollerItem to expand within its Scrollable Area.
        /// </summary>
        [Tooltip("This is the amount of time that the scroll rect will auto-scroll to ensure that an expanding item " +
            "remains fully within the viewport.")]
        public float m_itemExpansionTime = 0.5f;

        /// <summary>
        /// If the list is found to be "short" on startup it will abort its viewport filling behaviour
        /// and align itself according to the ShortAlignment property
        /// </summary>
        public bool m_useShortBehaviour = true;

        /// <summary>
        /// The overriden hit zone allows effective tuning of the area that can receive scroll input. Allows for clever
        /// combinations of multiple scroll rects without input overlap issues.
        /// </summary>
        public RectTransform m_overrideHitZone;

        /// <summary>
        /// Sets the alignment of the short list
        /// </summary>
        public ShortAlignment m_shortAlignment;

        /// <summary>
        /// The starting position of the scroller
        /// </summary>
        public float m_startPosition;

        /// <summary>
        /// Resets the focus when re-enabled.
        /// </summary>
        public bool m_resetFocusOnEnable;

        /// <summary>
        /// Can have more than one item expaned at once
        /// </summary>
        public bool m_allowMultipleExpaned;

        /// <summary>
        /// Settings that control how the scroller automatically scrolls towards a target.
        /// </summary>
        public AutoscrollBlock m_autoscroll = new AutoscrollBlock();

        /// <summary>
        /// The time that the scroller will remain still before it begins to drift.
        /// </summary>
        public float m_driftDeadTime = 0.5f;

        /// <summary>
        /// The speed at which the scroller will drift.
        /// </summary>
        public float m_driftSpeed = 0f;

        /// <summary>
        /// Selected index. This is set to -1 by default as null/none is a valid option
        /// </summary>
        public int m_selectedIndex = -1;
    }
    #endregion

    #region Editor Properties
    /// <summary>
    /// Gets or sets the spacing of the scroll rect in unity units
    /// </summary>
    [SerializeField]
    private float m_spacing = 10f;

    /// <summary>
    /// Gets or sets the padding of the scroll rect
    /// </summary>
    [SerializeField]
    private float m_padding = 10f;

    /// <summary>
    /// Gets or sets whether the scrollrect is looped
    /// </summary>
    [SerializeField]
    private bool m_isLooped = false;

    /// <summary>
    /// If true, the content is placed under the mask rect so that it is clipped by the mask
    /// </summary>
    [SerializeField]
    private bool m_isMasked = false;

    /// <summary>
    /// Gets or sets the number of items in the scroll rect
    /// </summary>
    [SerializeField]
    private int m_numberOfItems = 10;

    /// <summary>
    /// Orientation of the scroll rect
    /// </summary>
    [SerializeField]
    private ScrollerType m_type;

    /// <summary>
    /// This UIScrollerItem to use as the template for all items in the scroll rect
    /// </summary>
    [SerializeField]
    private UIScrollerItem m_itemTemplate;

    /// <summary>
    /// Sets the item scaling behaviour, which can be used to enforce that the items conform to the viewport.
    /// </summary>
    [SerializeField]
    private ItemScalingMode m_itemScalingMode;

    /// <summary>
    /// If m_scalingMode is set to fit items within viewport then m_scaleItemsToFit
    /// tells the scroll rect the number of items that must be able to fit in the viewport.
    /// 3.5 (default) would mean that 3 full items, and part of a fourth will fit into the viewport.
    /// </summary>
    [SerializeField]
    private float m_scaleItemsToFit = 3.5f;

    /// <summary>
    /// If this number is greater than 1 then the scroller will startup with focus applied to that item.
    /// Note that this is a one-indexed number.
    /// </summary>
    [SerializeField]
    private float m_startingFocus = 1f;

    /// <summary>
    /// Contains the components that make this UIScrollRect
    /// </summary>
    [SerializeField]
    private ScrollerComponentsBlock m_components = new ScrollerComponentsBlock();

    /// <summary>
    /// A volume of advanced scroller properties that we might wish to tweak.
    /// </summary>
    [SerializeField]
    private ScrollerAdvancedBlock m_advanced = new ScrollerAdvancedBlock();
    #endregion

    #region Private Variables
    private bool m_isSetup = false;
    private bool m_hasGraphic = false;
    private bool m_isFocusMovement = false;
    private bool m_hasBadViewport = false;
    private bool m_rebuildOnAwake = false;
    private bool m_hasExpandingItem = false;
    private bool m_hasTargetItem = false;
    private bool m_isAutoScrolling = false;
    private bool m_hitMinBounds = false;
    private bool m_hitMaxBounds = false;
    private bool m_doesOverrideHitZone = false;
    private float m_itemWidth = 0f;
    private float m_itemHeight = 0f;
    private int m_itemCount = 0;

    private bool m_isHorizontal = true;
    private bool m_isDragging = false;
    private float m_sizeDeltaX = 1f;
    private float m_sizeDeltaY = 1f;
    private float m_scale = 1f;
    private float m_scrollSpeed = 0f;
    private int m_selectedIndex = -1;
    private int m_lastSafeIndex = 0;
    private float m_elasticForce = 0;
    private float m_totalDragDistance = 0f;
    private float m_scrollWheelTimer = 0f;
    private float m_viewportSize = 0f;
    private Vector3 m_lastMousePosition = Vector3.zero;
    private Vector2 m_anchoredPosition = Vector2.zero;
    private Graphic m_graphic = null;
    private IEnumerator m_coroutine = null;
    private CanvasGroup m_contentGroup;
    private List<UIScrollerItem> m_itemList = new List<UIScrollerItem>();
    private UIScrollerItem m_expandingItem = null;
    private float m_expansionTimer = 0f;
    private float m_autoScrollTarget = 0f;
    private float m_camFactor = 1f;
    private UIScrollerItem m_targetItem = null;
    private bool m_isShort = false;
    private float m_topBound = 0;
    private Canvas m_canvas = null;
    private float m_nextDrift;
    #endregion

    #region Public Properties
    /// <summary>
    /// Gets or sets the number of items in this scroller
    /// </summary>
    public int ItemCount
    {
        get { return m_numberOfItems; }
        set
        {
            m_numberOfItems = value;
            CheckItemCount();
        }
    }

    /// <summary>
    /// Gets or sets content masking
    /// </summary>
    public bool IsMasked
    {
        get { return m_isMasked; }
        set
        {
            m_isMasked = value;
            CheckMask();
        }
    }

    /// <summary>
    /// Gets the content game object
    /// </summary>
    public GameObject Content
    {
        get { return m_components.m_content.gameObject; }
    }

    /// <summary>
    /// Gets or sets the item template
    /// </summary>
    public UIScrollerItem ItemTemplate
    {
        get { return m_itemTemplate; }
        set { m_itemTemplate = value; }
    }

    /// <summary>
    /// Gets or sets the selected index
    /// </summary>
    public int SelectedIndex
    {
        get { return m_selectedIndex; }
        set
        {
            // Setup runs first so the pool exists before the drawn item with that index is
            // selected; an index that isn't drawn is still passed to OnItemSelected.
            if (value != m_selectedIndex)
            {
                Setup();

                for (int i = 0; i < m_itemCount; ++i)
                {
                    if (m_itemList[i].Index == value)
                    {
                        m_itemList[i].Select(true, true);
                        break;
                    }
                }

                OnItemSelected(value);
            }
        }
    }

    /// <summary>
    /// Gets the number of physical items generated for this scroller
    /// </summary>
    public int ItemObjCount
    {
        get { return m_itemCount; }
    }

    /// <summary>
    /// Gets or sets the scroller top bound
    /// </summary>
    public float TopBound
    {
        get { return m_topBound; }
        set { m_topBound = value; }
    }

    /// <summary>
    /// Gets the lowest index being drawn
    /// </summary>
    public int MinIndexDrawn
    {
        get { return m_itemList[0].Index; }
    }

    /// <summary>
    /// Gets the highest index being drawn
    /// </summary>
    public int MaxIndexDrawn
    {
        get { return m_itemList[m_itemCount - 1].Index; }
    }

    /// <summary>
    /// Indicates whether this scrollrect is being dragged
    /// </summary>
    public bool IsDragging
    {
        get { return m_isDragging; }
    }
    #endregion

    #region Core Functionality
    /// <summary>
    /// Start Callback
    /// </summary>
    protected override void Start()
    {
        ValidateAndStart();

        base.Start();

        if (m_advanced.m_selectedIndex >= 0)
        {
            SelectedIndex = m_advanced.m_selectedIndex;
        }
    }

    /// <summary>
    /// Main UIScrollRect update loop responsible for updating inputs, forces and scroll effects
    /// </summary>
    private void Update()
    {
        if (Application.isPlaying && m_isSetup && !m_isShort)
        {
            // The drift timer is reset before input, so any drag holds off drift for the dead
            // time.
            UpdateDrift();

            // make sure gesture controller is stopped when
            // the app is minimized at the same time as the scroller is scrolling
            if (m_isDragging && !GestureController.CanDrag)
            {
                StopDrag();
            }

            UpdateInput();
            UpdateDrag();
            UpdateForces();

            // if the item positions have changed of the last few frames then we need
            // to check whether or not we need to perform wrap around
            if (m_components.m_content.hasChanged)
            {
                m_components.m_content.hasChanged = false;
                CheckWrapping();
            }

            // check for expanding items bounds (and call drag if required)
            if (m_hasExpandingItem && !m_isDragging)
            {
                CheckExpandingItemBounds();
            }

            CheckBounds();
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Scrolls with a force until we hit the target focus index
    /// </summary>
    /// <param name="focus">The index to focus (will be clamped by the index, so 2.7f would mean 70% along the 3rd item)</param>
    public void AutoScroll(float focus)
    {
        if (focus < 0f)
        {
            focus = 0f;
        }
        else if (focus > m_numberOfItems - 1)
        {
            focus = (float)(m_numberOfItems - 1);
        }

        m_autoScrollTarget = focus;
        StartAutoScroll();
    }

    /// <summary>
    /// Scrolls to a normalized position, so 1.0 would be the end, 0.5 the center etc.
    /// </summary>
    /// <param name="position">The normalized position to scroll to</param>
    public void AutoScrollNormalized(float position)
    {
        // Position 1.0 maps to index count - 1 (the last item); lower positions give negative
        // values that AutoScroll clamps to 0.
        AutoScroll((position * m_numberOfItems) - 1);
    }

    /// <summary>
    /// Snaps to a position
    /// </summary>
    /// <param name="focus">The index to center on (will be clamped by the index, so 2.7f would mean 70% along the 3rd item)</param>
    public void Snap(float focus)
    {
        Setup();

        if (focus < 0f)
        {
            focus = 0f;
        }
        else if (focus > (float)(m_numberOfItems) - 0.5f)
        {
            focus = (float)(m_numberOfItems) - 0.5f;
        }

        int index = Mathf.FloorToInt(focus);
        // The fractional part shifts the view through the item. Example: focus 2.7 gives index 2,
        // remainder 0.7.
        float remainder = focus - (float)index;

        List<UIScrollerItem> unclipped;
        List<UIScrollerItem> backClipped = new List<UIScrollerItem>() { m_itemList[0] };
        List<UIScrollerItem> backClipped0 = new List<UIScrollerItem>();
        List<UIScrollerItem> frontClipped0 = new List<UIScrollerItem>();

        unclipped = backClipped;

        // Setup my first item's index (since all others will follow)
        SetItemIndex(m_itemList[0], index);
        m_itemList[0].RectTransform.anchoredPosition = m_anchoredPosition;

        // The pool is split around item 0: about half fills lower indices before it and the rest
        // follows it, then item 0's left edge is offset by (0.5 + remainder) item widths from the
        // viewport centre.
        int halfway = Mathf.FloorToInt((m_itemCount - 1) * 0.5f);

        for (int i = 1; i < halfway + 1; ++i)
        {
            backClipped0.Add(m_itemList[i]);
        }

        for (int i = halfway + 1; i < m_itemCount; ++i)
        {
            frontClipped0.Add(m_itemList[i]);
        }

        RebuildScroller(
            unclipped,
            frontClipped0,
            backClipped0
            );

        // Now that the list is rebuilt I can set my position
        if (index == 0)
        {
            // Snap to the start
            m_components.m_content.anchoredPosition = m_anchoredPosition;
            return;
        }
        else if (m_isHorizontal)
        {
            float x = m_components.m_viewport.rect.width * 0.5f - unclipped[0].RectTransform.rect.width * (0.5f + remainder);
            m_components.m_content.anchoredPosition = new Vector2(x, m_anchoredPosition.y);
        }
        else
        {
            float y = m_components.m_viewport.rect.height * -0.5f + unclipped[0].RectTransform.rect.height * (0.5f + remainder);
            m_components.m_content.anchoredPosition = new Vector2(m_anchoredPosition.x, y);
        }

        m_isFocusMovement = true;
    }

    /// <summary>
    /// Snaps to a normalized position, so 1.0 would be the end, 0.5 the center etc.
    /// </summary>
    /// <param name="position">The normalized position to snap to</param>
    public void SnapNormalized(float position)
    {
        Snap((position * m_numberOfItems) - 1);
    }

    /// <summary>
    /// Resets the position back to the first item in the list
    /// </summary>
    public void ResetPosition()
    {
        Snap(m_startingFocus - 1);
    }

    /// <summary>
    /// Drop in a new set of components
    /// </summary>
    /// <param name="components">The components block</param>
    public void SetComponents(ScrollerComponentsBlock components)
    {
        m_components = components;
    }

    /// <summary>
    /// Refreshes the scroller content
    /// </summary>
    public void RefreshContent()
    {
        if (m_isSetup)
        {
            for (int i = 0; i < m_itemCount; i++)
            {
                SetItemIndex(m_itemList[i], m_itemList[i].Index);
            }
        }
    }

    /// <summary>
    /// Sometimes our items contain fit content size fitters and text objects that do not
    /// resize on first render. This will update the dimensions of the first item in the
    /// list and propagate that out to the rest of the items
    /// </summary>
    public void PokeFirstItem()
    {
        if (m_itemList != null && m_itemList.Count > 0)
        {
            OnItemDimensionsChanged(m_itemList[0]);
        }
    }

    /// <summary>
    /// Sets the number of items, you will need to call Snap() or ResetPosition() after calling this
    /// to refresh the list.
    /// </summary>
    /// <param name="_numberOfItems">The number of items to display</param>
    public void SetNumberOfItems(int _numberOfItems)
    {
        m_numberOfItems = _numberOfItems;
    }
    #endregion

    #region Callbacks
    /// <summary>
    /// Callback for when the canvas group gets enabled or disabled for some reason. 
    /// </summary>
    protected override void OnCanvasHierarchyChanged()
    {
        if (Application.isPlaying && m_hasGraphic)
        {
            if (m_graphic == null)
            {
                m_graphic = GetComponentInChildren<Graphic>();
                m_hasGraphic = m_graphic != null;

                if (!m_hasGraphic)
                {
                    base.OnCanvasHierarchyChanged();
                    return;
                }
            }

            if (m_graphic.isActiveAndEnabled)
            {
                // The scroller's enabled state follows the canvas of its first child Graphic.
                enabled = m_graphic.canvas.enabled;
            }

            if (!enabled)
            {
                StopDrag();
            }
            else if (m_rebuildOnAwake)
            {
                m_rebuildOnAwake = false;
                OnRectTransformDimensionsChange();
            }

            if (m_isSetup && enabled && m_advanced.m_resetFocusOnEnable)
            {
                ResetPosition();
            }

            RefreshContent();
        }

        base.OnCanvasHierarchyChanged();
    }

    /// <summary>
    /// Callback for when the rect transform dimensions change
    /// </summary>
    protected override void OnRectTransformDimensionsChange()
    {
        if (m_isSetup || m_hasBadViewport)
        {
            float size;
            size = m_isHorizontal ? m_components.m_viewport.rect.width : m_components.m_viewport.rect.height;
            // Only a change along the scroll axis triggers a rebuild; it is deferred to the end of
            // the frame so layout can settle. While inactive, a flag records the rebuild for
            // re-enable.
            if (size != m_viewportSize)
            {
                if (isActiveAndEnabled)
                {
                    if (m_coroutine != null)
                    {
                        StopCoroutine(m_coroutine);
                    }

                    m_coroutine = RebuildNextFrame();
                    StartCoroutine(m_coroutine);
                }
                else
                {
                    m_rebuildOnAwake = true;
                }
            }
        }

        base.OnRectTransformDimensionsChange();
    }


    /// <summary>
    /// Callback for on disable
    /// </summary>
    protected override void OnDisable()
    {
        // A rebuild cut short by disabling is marked for re-enable so the pool is not left half
        // torn down.
        if (!m_rebuildOnAwake && m_coroutine != null)
        {
            m_rebuildOnAwake = true;
            StopCoroutine(m_coroutine);
        }

        base.OnDisable();
    }

    /// <summary>
    /// Callback for destroy
    /// </summary>
    protected override void OnDestroy()
    {
        m_expandingItem = null;
        m_targetItem = null;
        m_hasExpandingItem = false;
        m_hasTargetItem = false;
        m_itemList.Clear();
        base.OnDestroy();
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Sets the index of an item, and flags whether it is selected
    /// </summary>
    /// <param name="item">The item to set the index of</param>
    /// <param name="index">The index</param>
    private void SetItemIndex(UIScrollerItem item, int index)
    {
        item.Index = index;

        // Selection state is reapplied each time an item is given a new index, so a recycled view
        // never shows another index's selection.
        if (m_selectedIndex >= 0)
        {
            if (index == m_selectedIndex)
            {
                item.Select(true, true);
            }
            else if (item.IsSelected)
            {
                item.Select(false, true);
            }
        }
    }

    /// <summary>
    /// Validates the state of this scrollrect and begins the setup process
    /// </summary>
    private void ValidateAndStart()
    {
        // only run on awake on preview
        if (Application.isPlaying)
        {
            m_canvas = GetComponentInParent<Canvas>();
            Camera cam = m_canvas.worldCamera;

            if (cam != null)
            {
                // Converts screen pixels into world units for Translate on a camera-rendered
                // canvas: orthographic size divided by half the screen height.
                m_camFactor = cam.orthographicSize * (1f / (Screen.height / 2f));
            }

            if (m_itemTemplate != null)
            {
                if (m_advanced.m_setupAtEndOfFrame)
                {
                    DelayedSetup();
                }
                else
                {
                    Setup();
                }
            }
            else
            {
                m_itemTemplate = GetComponentInChildren<UIScrollerItem>();

                if (m_itemTemplate != null)
                {
                    if (m_advanced.m_setupAtEndOfFrame)
                    {
                        DelayedSetup();
                    }
                    else
                    {
                        Setup();
                    }
                }
                else
                {
                    m_isSetup = false;
                    enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Does the raycast hit our scrollerrect?
    /// </summary>
    /// <returns>True if we hit viewport, or override hit zone, false otherwise</returns>
    private bool DoesRaycastHitThisCanvas()
    {
        EventSystem currentEventSystem = EventSystem.current;
        Vector2 mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        RectTransform hitZone = m_doesOverrideHitZone ? m_advanced.m_overrideHitZone : m_components.m_viewport;

        // Even inside the hit zone, a drag only starts when the topmost raycast hit is on this
        // scroller's canvas sorting order, so overlapping UI in front wins.
        if (RectTransformUtility.RectangleContainsScreenPoint(hitZone, mousePosition, m_canvas.worldCamera))
        {
            if (currentEventSystem != null && m_hasGraphic)
            {
                var results = new List<RaycastResult>();
                var pointerData = new PointerEventData(currentEventSystem);
                pointerData.position = mousePosition;

                currentEventSystem.RaycastAll(pointerData, results);

                if (results.Count > 0)
                {
                    if (m_graphic.canvas != null)
                    {
                        if (results[0].sortingOrder == m_graphic.canvas.sortingOrder)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Starts the delayed setup coroutine
    /// </summary>
    private void DelayedSetup()
    {
        if (m_coroutine != null)
        {
            StopCoroutine(m_coroutine);
        }

        m_coroutine = SetupNextFrame();
        StartCoroutine(m_coroutine);
    }

    /// <summary>
    /// Sets up the UIScrollRect
    /// </summary>
    private void Setup()
    {
        if (!m_isSetup)
        {
            m_isHorizontal = m_type == ScrollerType.Horizontal;
            m_viewportSize = m_isHorizontal ? m_components.m_viewport.rect.width : m_components.m_viewport.rect.height;
            m_doesOverrideHitZone = m_advanced.m_overrideHitZone != null;

            // A viewport of 5 units or less is taken as not yet laid out. m_hasBadViewport lets
            // the next dimension change retry the setup.
            if (m_viewportSize > k_minViewportSize)
            {
                m_isSetup = true;
                m_hasBadViewport = false;
                m_contentGroup = m_components.m_content.GetComponent<CanvasGroup>();
                m_graphic = gameObject.GetComponentInChildren<Graphic>();
                m_hasGraphic = m_graphic != null;

                InitTemplate();
                CreateItems();

                if (m_startingFocus > 1f)
                {
                    ResetPosition();
                }
            }
            else
            {
                // not ready to run setup yet, start rebuild process
                m_hasBadViewport = true;
            }
        }
    }

    /// <summary>
    /// Initializes the item template
    /// </summary>
    private void InitTemplate()
    {
        if (m_itemTemplate != null)
        {
            RectTransform rt = m_itemTemplate.GetComponent<RectTransform>();
            m_itemWidth = rt.rect.width;
            m_itemHeight = rt.rect.height;
            m_anchoredPosition = new Vector2(rt.anchoredPosition.x, rt.anchoredPosition.y);

            ApplyItemScaling();

            // Content and items are pinned to the left edge (horizontal) or the top edge
            // (vertical), so every position sum in the bounds and wrapping code starts at that
            // edge.
            Vector2 _pivot = !m_isHorizontal ? new Vector2(0.5f, 1.0f) : new Vector2(0f, 0.5f);
            m_components.m_content.anchorMin = !m_isHorizontal ? new Vector2(0.0f, 1f) : new Vector2(0f, 0f);
            m_components.m_content.anchorMax = !m_isHorizontal ? new Vector2(1.0f, 1f) : new Vector2(0f, 1f);
            m_components.m_content.pivot = _pivot;

            m_components.m_content.sizeDelta = !m_isHorizontal ? new Vector2(0.0f, m_components.m_viewport.rect.height) : new Vector2(m_components.m_viewport.rect.width, 0.0f);
            m_components.m_content.anchoredPosition = !m_isHorizontal ? new Vector2(0.0f, -m_padding) : new Vector2(m_padding, 0.0f);

            if (m_isHorizontal)
            {
                rt.anchorMin = new Vector2(0f, rt.anchorMin.y);
                rt.anchorMax = new Vector2(0f, rt.anchorMax.y);
                rt.pivot = new Vector2(0f, rt.pivot.y);
                m_anchoredPosition.x = 0f;
            }
            else
            {
                rt.anchorMin = new Vector2(rt.anchorMin.x, 1f);
                rt.anchorMax = new Vector2(rt.anchorMax.x, 1f);
                rt.pivot = new Vector2(rt.pivot.x, 1f);
                m_anchoredPosition.y = 0f;
            }

            // Pool size is the items that fit in the viewport, each counted with double spacing,
            // plus itemBuffer on each side. Example: viewport 500, item 100, spacing 10, buffer 1
            // gives round(500 / 120) = 4, plus 2 = 6.
            m_itemCount = m_advanced.m_itemBuffer * 2 + Mathf.RoundToInt(!m_isHorizontal ? m_components.m_viewport.rect.height / (m_itemHeight + m_spacing * 2f) :
                                                                                           m_components.m_viewport.rect.width / (m_itemWidth + m_spacing * 2f));

            // prevent bugs where aggressive scaling causes too few items
            if (m_itemCount < 3)
            {
                m_itemCount = 3;
            }
        }
    }

    /// <summary>
    /// Applies the item scaling setting
    /// </summary>
    private void ApplyItemScaling()
    {
        if (m_itemScalingMode != ItemScalingMode.None)
        {
            // Fit values outside 0.1 to 100, or a resulting item under 5 units, switch scaling off
            // rather than produce degenerate items.
            if (m_scaleItemsToFit < k_smallestFit)
            {
                m_itemScalingMode = ItemScalingMode.None;
            }
            else if (m_scaleItemsToFit > k_largestFit)
            {
                m_itemScalingMode = ItemScalingMode.None;
            }

            // Target item length along the scroll axis. Example: viewport 500, fit 3.5, spacing 10
            // give 500 / 3.5 - 10 ≈ 132.9.
            float width = m_viewportSize / m_scaleItemsToFit - m_spacing;

            if (m_itemScalingMode != ItemScalingMode.None)
            {
                if (width < k_smallestItem)
                {
                    m_itemScalingMode = ItemScalingMode.None;
                }
            }

            switch (m_itemScalingMode)
            {
                case ItemScalingMode.KeepAspectRatio:
                    if (m_isHorizontal)
                    {
                        m_sizeDeltaX = width / m_itemWidth;
                        m_sizeDeltaY = m_sizeDeltaX;
                    }
                    else
                    {
                        m_sizeDeltaY = width / m_itemHeight;
                        m_sizeDeltaX = m_sizeDeltaY;
                    }
                    break;

                case ItemScalingMode.BreakAspectRatio:
                    if (m_isHorizontal)
                    {
                        m_sizeDeltaX = width / m_itemWidth;
                    }
                    else
                    {
                        m_sizeDeltaY = width / m_itemHeight;
                    }
                    break;

                case ItemScalingMode.Scale:
                    if (m_isHorizontal)
                    {
                        m_scale = width / m_itemWidth;
                    }
                    else
                    {
                        m_scale = width / m_itemHeight;
                    }
                    break;
            }
        }
        // The cached item size has scaling applied, so the pool count and wrap bounds use the
        // on-screen size.
        m_itemWidth = m_itemWidth * m_sizeDeltaX * m_scale;
        m_itemHeight = m_itemHeight * m_sizeDeltaY * m_scale;
    }

    /// <summary>
    /// Creates the item placeholders and prepares them with the correct element indicies
    /// </summary>
    private void CreateItems()
    {
        if (m_itemTemplate == null)
        {
            return;
        }

        GameObject template = m_itemTemplate.gameObject;
        List<UIScrollerItem> unclipped = new List<UIScrollerItem>();
        List<UIScrollerItem> backClipped = new List<UIScrollerItem>();
        List<UIScrollerItem> frontClipped = new List<UIScrollerItem>();

        for (int i = 0; i < m_itemCount; ++i)
        {
            GameObject newItem = Instantiate(template, m_components.m_content);
            RectTransform rectTransform = newItem.GetComponent<RectTransform>();
            UIScrollerItem item = newItem.GetComponent<UIScrollerItem>();

            if (m_itemScalingMode != ItemScalingMode.None)
            {
                rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x * m_sizeDeltaX, rectTransform.sizeDelta.y * m_sizeDeltaY);
                rectTransform.localScale = new Vector3(m_scale, m_scale, m_scale);
            }

            // Items call back into the scroller for resizes, expansion and selection; the template
            // itself is hidden once the pool is built.
            item.SetDimensionChangedCallback(OnItemDimensionsChanged);
            item.SetExpandCallback(OnItemExpaned);
            item.SetSelectCallback(OnItemSelected);

            SetItemIndex(item, i);

            if (i == 0)
            {
                // Center the first element to the 0,0 point
                rectTransform.anchoredPosition = m_anchoredPosition;
                unclipped.Add(item);
            }
            else
            {
                frontClipped.Add(item);
            }
        }

        RebuildScroller(
            unclipped,
            frontClipped,
            backClipped
            );

        CheckItemCount();

        //Cleanup
        template.SetActive(false);
    }

    /// <summary>
    /// Moves the content under the mask rect or the viewport depending on whether the content is masked,
    /// and toggles the mask component accordingly
    /// </summary>
    private void CheckMask()
    {
        if (m_components.m_content != null && m_components.m_maskRect != null && m_components.m_viewport != null)
        {
            Transform parent = m_components.m_content.parent;

            // The content is reparented only when it sits under the wrong parent, and the mask
            // component is toggled to match.
            if ((m_isMasked && parent != m_components.m_maskRect) || (!m_isMasked && parent == m_components.m_maskRect))
            {
                m_components.m_content.SetParent(m_isMasked ? m_components.m_maskRect : m_components.m_viewport);

                RectMask2D rectMask = m_components.m_maskRect.GetComponent<RectMask2D>();
                if (rectMask != null)
                {
                    rectMask.enabled = m_isMasked;
                }
                else
                {
                    Mask mask = m_components.m_maskRect.GetComponent<Mask>();
                    if (mask != null)
                    {
                        mask.enabled = m_isMasked;
                    }
                }
            }
        }
    }
    #endregion

    #region Update Methods
    #region Drag Events
    /// <summary>
    /// Starts the dragging process
    /// </summary>
    private void StartDrag()
    {
        if (!m_isAutoScrolling)
        {
            m_totalDragDistance = 0f;
            m_lastMousePosition = Input.mousePosition;
            m_isDragging = true;
            m_isFocusMovement = false;
        }
    }

    /// <summary>
    /// Stops dragging
    /// </summary>
    private void StopDrag()
    {
        // Also runs when raycasts are still blocked without a drag, so input is always restored on
        // release unless an autoscroll owns it.
        if (m_isDragging || !m_contentGroup.blocksRaycasts)
        {
            if (!m_isAutoScrolling)
            {
                m_contentGroup.blocksRaycasts = true;
            }

            m_isDragging = false;
        }
    }

    /// <summary>
    /// Starts auto scrolling
    /// </summary>
    private void StartAutoScroll()
    {
        m_isAutoScrolling = true;
        m_isDragging = false;
        m_isFocusMovement = false;
        m_hasTargetItem = false;
        // Content ignores input while autoscrolling; StopAutoScroll restores it.
        m_contentGroup.blocksRaycasts = false;
        m_targetItem = null;
    }

    /// <summary>
    /// Stops auto scrolling
    /// </summary>
    private void StopAutoScroll()
    {
        m_isAutoScrolling = false;
        m_isDragging = false;
        m_isFocusMovement = false;
        m_hasTargetItem = false;
        m_contentGroup.blocksRaycasts = true;
        m_targetItem = null;
        m_scrollSpeed = 0f;
    }
    #endregion

    #region Inputs, Updating & Forces
    /// <summary>
    /// Handles inputs for the UIScrollRect
    /// </summary>
    private void UpdateInput()
    {
        if (Input.GetMouseButtonDown(0) && DoesRaycastHitThisCanvas())
        {
            StartDrag();
        }

        // scroll wheel
        float dir = Input.GetAxis(k_scrollWheelAxis);
        if (Mathf.Abs(dir) > 0f && !m_isAutoScrolling)
        {
            Vector2 mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            RectTransform hitZone = m_doesOverrideHitZone ? m_advanced.m_overrideHitZone : m_components.m_viewport;

            if (Mathf.Abs(m_scrollSpeed) > 1f || RectTransformUtility.RectangleContainsScreenPoint(hitZone, mousePosition, m_canvas.worldCamera))
            {
                // For 0.1 s after a wheel step, inertia doesn't also move the content, so a wheel
                // step isn't applied twice.
                m_scrollWheelTimer = Time.unscaledTime + 0.1f;

                if (m_isHorizontal)
                {
                    Drag(dir * m_advanced.m_scrollWheelSensitivity);
                }
                else
                {
                    Drag(-dir * m_advanced.m_scrollWheelSensitivity);
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            StopDrag();
        }
    }

    /// <summary>
    /// Updates the dragging
    /// </summary>
    private void UpdateDrag()
    {
        if (m_isAutoScrolling)
        {
            UpdateAutoScroll();
        }
        else if (m_isDragging)
        {
            Vector3 difference = Input.mousePosition - m_lastMousePosition;
            m_lastMousePosition = Input.mousePosition;

            float amount = ((m_isHorizontal ? difference.x : difference.y) * m_advanced.m_scrollSensitivity);

            // Speed is derived from the last frame's movement so inertia carries on from the
            // release velocity; unscaled time keeps it independent of time scale.
            m_scrollSpeed = amount / Time.unscaledDeltaTime;
            m_totalDragDistance += Mathf.Abs(amount);

            // After the drag passes the threshold, raycasts to the content are blocked so
            // releasing over a button doesn't press it.
            if (m_contentGroup.blocksRaycasts && m_totalDragDistance > m_advanced.m_dragDisableThreshold)
            {
                m_contentGroup.blocksRaycasts = false;
            }

            Drag(amount);
        }
    }

    /// <summary>
    /// Drift is a slow, constant drag that can be employed in circumstances where an auto scrolling
    /// list is required
    /// </summary>
    void UpdateDrift()
    {
        if (m_isDragging)
        {
            m_nextDrift = Time.unscaledTime + m_advanced.m_driftDeadTime;
        }

        if (m_advanced.m_driftSpeed != 0f)
        {
            if (Time.unscaledTime > m_nextDrift)
            {
                m_scrollSpeed = m_advanced.m_driftSpeed * -1f;
            }
        }
    }

    /// <summary>
    /// Updates the autoscrolling process
    /// </summary>
    private void UpdateAutoScroll()
    {
        bool reachedTarget = false;
        float modifier = 0f;
        int target = Mathf.FloorToInt(m_autoScrollTarget);
        float force = m_advanced.m_autoscroll.m_autoscrollForce;

        // Target lies before the first pooled item, and the pool is in ascending order (not
        // mid-wrap), so push the content towards lower indices; horizontal and vertical use
        // opposite signs because their axes grow in opposite directions.
        if (m_itemList[0].Index > target && m_itemList[m_itemCount - 1].Index > m_itemList[0].Index)
        {
            if (m_isHorizontal)
            {
                modifier = 1f;
            }
            else
            {
                modifier = -1f;
            }

            if (m_isLooped)
            {
                int max = m_itemList[m_itemCount - 1].Index;
                // On a looped list, reverse direction when going the other way round is shorter.
                // Example: 20 items, max drawn 15, target 2: forward gap 13 is more than backward
                // gap 20 - 15 + 2 = 7, so the direction flips.
                if (max - target > m_numberOfItems - max + target)
                {
                    modifier *= -1f;
                }
            }

            // Distance in items, not pixels, between the first drawn index and the target; past
            // the teleport threshold the scroller snaps instead of scrolling. A threshold of zero
            // disables this.
            float threshold = Mathf.Abs((float)m_itemList[0].Index - m_autoScrollTarget);
            if (threshold > m_advanced.m_autoscroll.m_autoscrollTeleportThresh && m_advanced.m_autoscroll.m_autoscrollTeleportThresh > 0)
            {
                StopAutoScroll();
                Snap(m_autoScrollTarget);
                return;
            }
        }
        else if (m_itemList[m_itemCount - 1].Index < target && m_itemList[0].Index < m_itemList[m_itemCount - 1].Index)
        {
            if (m_isHorizontal)
            {
                modifier = -1f;
            }
            else
            {
                modifier = 1f;
            }

            if (m_isLooped)
            {
                int max = m_itemList[m_itemCount - 1].Index;
                if (target - max > max + m_numberOfItems - target)
                {
                    modifier *= -1f;
                }
            }

            float threshold = Mathf.Abs((float)m_itemList[m_itemCount - 1].Index - m_autoScrollTarget);
            if (threshold > m_advanced.m_autoscroll.m_autoscrollTeleportThresh && m_advanced.m_autoscroll.m_autoscrollTeleportThresh > 0)
            {
                StopAutoScroll();
                Snap(m_autoScrollTarget);
                return;
            }
        }
        else
        {
            // The target item may have been recycled to a different index since the last frame, so
            // the cached reference is dropped and searched for again.
            if (m_hasTargetItem && target != m_targetItem.Index)
            {
                m_hasTargetItem = false;
                m_targetItem = null;
            }

            if (!m_hasTargetItem)
            {
                for (int i = 0; i < m_itemCount; ++i)
                {
                    if (m_itemList[i].Index == target)
                    {
                        m_targetItem = m_itemList[i];
                        m_hasTargetItem = true;
                        break;
                    }
                }
            }

            // The target is in range but not drawn, which on a looped list means the pool is
            // mid-wrap; head towards the nearer half. A non-looped list has nowhere left to go, so
            // it stops.
            if (!m_hasTargetItem)
            {
                if (m_isLooped)
                {
                    if (m_isHorizontal)
                    {
                        modifier = -1f;
                    }
                    else
                    {
                        modifier = 1f;
                    }

                    if (target > m_numberOfItems / 2)
                    {
                        modifier *= -1f;
                    }
                }
                else
                {
                    StopAutoScroll();
                    return;
                }
            }

            if (m_hasTargetItem)
            {
                RectTransform rt = m_targetItem.RectTransform;

                // anchored position can be applied to a different axis depending on scroll orientation
                float target1 = 0f;
                float current = 0f;

                if (m_isHorizontal)
                {
                    target1 = m_components.m_viewport.rect.width * 0.5f;
                    // Horizontal content grows rightwards from a left pivot, so the item centre is
                    // its left edge plus half its width; the vertical branch subtracts half the
                    // height because items hang downwards from a top pivot.
                    current = rt.localScale.x + rt.anchoredPosition.x + m_components.m_content.anchoredPosition.x + rt.rect.width * 0.5f;
                }
                else
                {
                    target1 = -m_components.m_viewport.rect.height * 0.5f;
                    current = rt.anchoredPosition.y + m_components.m_content.anchoredPosition.y - rt.rect.height * 0.5f;
                }

                float delta = target1 - current;
                // t falls linearly from 1 to 0 inside the near limit, so force shrinks and damping
                // grows as the target gets closer. Example: near limit 100 and delta 25 give t =
                // 0.25, a quarter of the force and 75% of the near damping.
                float t = Mathf.Clamp01(Mathf.Abs(delta / m_advanced.m_autoscroll.m_autoscrollNearLimit));
                force *= t;
                m_scrollSpeed -= m_scrollSpeed * m_advanced.m_autoscroll.m_autoscrollNearDamping * (1f - t);
                modifier = Mathf.Sign(delta);

                // Arrival needs both position and speed under one unit, so the content cannot stop
                // while still overshooting.
                if (Mathf.Abs(delta) < 1f && Mathf.Abs(m_scrollSpeed) < 1f)
                {
                    reachedTarget = true;
                }
            }
        }

        // calculate velocity so that we decelerate when required and then
        // ensure that the required force is in the correct direction
        m_scrollSpeed += force * modifier * Time.unscaledDeltaTime;

        // Hitting the bound in the direction of travel also ends the autoscroll, because a target
        // near an end of a non-looped list may never reach the viewport centre.
        if (m_isHorizontal)
        {
            if (modifier <= 0f && m_hitMaxBounds)
            {
                reachedTarget = true;
            }
            else if (modifier > 0f && m_hitMinBounds)
            {
                reachedTarget = true;
            }
        }
        else
        {
            if (modifier > 0f && m_hitMaxBounds)
            {
                reachedTarget = true;
            }
            else if (modifier <= 0f && m_hitMinBounds)
            {
                reachedTarget = true;
            }
        }

        float actual = m_scrollSpeed * Time.unscaledDeltaTime;
        Drag(actual);

        if (reachedTarget)
        {
            StopAutoScroll();
        }
    }

    /// <summary>
    /// Updates the deceleration and inertia of the scroller
    /// </summary>
    private void UpdateForces()
    {
        // update inertia
        if (m_advanced.m_inertia && !m_isDragging)
        {
            float sAbs = Mathf.Abs(m_scrollSpeed);
            float eAbs = Mathf.Abs(m_elasticForce);
            if (sAbs > 1f || eAbs > 1f)
            {
                // dampen!
                float damp = m_scrollSpeed - m_scrollSpeed * m_advanced.m_decelerationRate * (0.25f);

                // limit the damping to zero
                if (m_scrollSpeed > 0f)
                {
                    if (damp <= 0f)
                    {
                        damp = 0f;
                    }
                }
                else if (damp >= 0f)
                {
                    damp = 0f;
                }

                m_scrollSpeed = damp;

                // m_elasticForce is added here, so elastic edges only spring back while inertia is
                // on.
                if (Time.unscaledTime > m_scrollWheelTimer)
                {
                    float amount = (m_scrollSpeed + m_elasticForce) * Time.unscaledDeltaTime;
                    Drag(amount);
                }
            }
        }

        // If we are top-aligned and auto-scrolling hit the threshold stop almost immediately.
        if (m_topBound != 0)
        {
            Vector2 test = m_components.m_content.anchoredPosition;
            if (test.y < m_topBound && m_scrollSpeed < 0)
            {
                m_scrollSpeed = 0;
                m_components.m_content.anchoredPosition = new Vector2(m_components.m_content.anchoredPosition.x, m_topBound);
            }
        }
    }

    /// <summary>
    /// Drags the content in a direction, taking the correct orientation
    /// </summary>
    /// <param name="amount">The amount to drag</param>
    private void Drag(float amount)
    {
        if (m_isHorizontal)
        {
            m_components.m_content.Translate(new Vector3(amount * m_camFactor, 0f, 0f));
        }
        else
        {
            m_components.m_content.Translate(new Vector3(0f, amount * m_camFactor, 0f));
        }
    }
    #endregion

    #region Bounds & Wrapping
    /// <summary>
    /// Checks the bounds of the scroller, and tests for movement types
    /// </summary>
    private void CheckBounds()
    {
        m_hitMinBounds = false;
        m_hitMaxBounds = false;
        ScrollRect.MovementType _movementType = m_advanced.m_movementType;
        // A snap or reset sets m_isFocusMovement, which makes the bounds clamp hard, whatever the
        // configured movement type, until the next drag or autoscroll.
        if (m_isFocusMovement)
        {
            _movementType = ScrollRect.MovementType.Clamped;
        }

        m_elasticForce = 0f;

        if (!m_isLooped && _movementType != ScrollRect.MovementType.Unrestricted)
        {
            UIScrollerItem item = m_itemList[0];
            // Bounds are only tested when the real first or last list index is drawn; otherwise
            // there is free space to scroll into.
            RectTransform rt = item.RectTransform;

            if (item.Index <= 0)
            {
                // Check bounds of first item
                // The end of the 0th element should remain at the end of the viewport.
                if (m_isHorizontal)
                {
                    // Screen-space left edge of the first item relative to the viewport: its rect
                    // offset scaled by localScale, plus its own and the content's anchored
                    // positions.
                    float diff = rt.rect.xMin * rt.localScale.x + rt.anchoredPosition.x + m_components.m_content.anchoredPosition.x;
                    float correction = m_padding - diff;
                    if (diff > m_padding)
                    {
                        m_hitMinBounds = true;

                        if (_movementType == ScrollRect.MovementType.Clamped)
                        {
                            m_components.m_content.Translate(new Vector3(correction * m_camFactor, 0f, 0f));
                            m_scrollSpeed = 0f;
                        }
                        else if (_movementType == ScrollRect.MovementType.Elastic)
                        {
                            // this is to prevent the thing from jump-starting on rebounds
                            if (correction < -m_advanced.m_elasticBuffer)
                            {
                                m_components.m_content.Translate(new Vector3((correction + m_advanced.m_elasticBuffer) * m_camFactor, 0f, 0f));
                                m_scrollSpeed = 0f;
                            }

                            m_elasticForce = m_advanced.m_elasticConstant * correction;
                        }
                    }
                }
                else
                {
                    float diff = rt.rect.yMax * rt.localScale.y + rt.anchoredPosition.y + m_components.m_content.anchoredPosition.y;
                    float correction = -m_padding - diff;
                    if (diff < -m_padding)
                    {
                        m_hitMinBounds = true;

                        if (_movementType == ScrollRect.MovementType.Clamped)
                        {
                            m_components.m_content.Translate(new Vector3(0f, correction * m_camFactor, 0f));
                            m_scrollSpeed = 0f;
                        }
                        else if (_movementType == ScrollRect.MovementType.Elastic)
                        {
                            // this is to prevent the thing from jump-starting on rebounds
                            if (correction > m_advanced.m_elasticBuffer)
                            {
                                m_components.m_content.Translate(new Vector3(0f, (correction - m_advanced.m_elasticBuffer) * m_camFactor, 0f));
                                m_scrollSpeed = 0f;
                            }

                            m_elasticForce = m_advanced.m_elasticConstant * correction;
                        }
                    }
                }
            }

            // When fewer list entries exist than pooled items, the last real entry sits at
            // m_numberOfItems - 1; the extra pooled items are inactive.
            item = m_itemList[m_itemCount - 1];
            if (m_itemCount > m_numberOfItems)
            {
                // we are displaying more items than the count so we are in "short" mode.
                item = m_itemList[m_numberOfItems - 1];
            }

            rt = item.RectTransform;
            // End bounds apply only when the pool is not much larger than the list. Otherwise the
            // content is pinned at the padded start and both bounds are flagged, which also stops
            // any autoscroll.
            if (m_itemCount <= m_numberOfItems + m_advanced.m_itemBuffer)
            {
                if (item.Index >= m_numberOfItems - 1)
                {
                    // Check bounds of final item
                    // The final element should remain at the end of the viewport.
                    if (m_isHorizontal)
                    {
                        float diff = rt.rect.xMax * rt.localScale.x + rt.anchoredPosition.x + m_components.m_content.anchoredPosition.x;
                        float viewportBounds = m_components.m_viewport.rect.width - m_padding;
                        float correction = viewportBounds - diff;
                        if (diff < viewportBounds)
                        {
                            m_hitMaxBounds = true;

                            if (_movementType == ScrollRect.MovementType.Clamped)
                            {
                                m_components.m_content.Translate(new Vector3(correction * m_camFactor, 0f, 0f));
                                m_scrollSpeed = 0f;
                            }
                            else if (_movementType == ScrollRect.MovementType.Elastic)
                            {
                                // this is to prevent the thing from jump-starting on rebounds
                                if (correction > m_advanced.m_elasticBuffer)
                                {
                                    m_components.m_content.Translate(new Vector3((correction - m_advanced.m_elasticBuffer) * m_camFactor, 0f, 0f));
                                    m_scrollSpeed = 0f;
                                }

                                m_elasticForce = m_advanced.m_elasticConstant * correction;
                            }
                        }
                    }
                    else
                    {
                        float diff = rt.rect.yMin * rt.localScale.y + rt.anchoredPosition.y + m_components.m_content.anchoredPosition.y;
                        float viewportBounds = -m_components.m_viewport.rect.height + m_padding;
                        float correction = viewportBounds - diff;
                        if (diff > viewportBounds)
                        {
                            m_hitMaxBounds = true;

                            if (_movementType == ScrollRect.MovementType.Clamped)
                            {
                                m_components.m_content.Translate(new Vector3(0f, correction * m_camFactor, 0f));
                                m_scrollSpeed = 0f;
                            }
                            else if (_movementType == ScrollRect.MovementType.Elastic)
                            {
                                // this is to prevent the thing from jump-starting on rebounds
                                if (correction < -m_advanced.m_elasticBuffer)
                                {
                                    m_components.m_content.Translate(new Vector3(0f, (correction + m_advanced.m_elasticBuffer) * m_camFactor, 0f));
                                    m_scrollSpeed = 0f;
                                }

                                m_elasticForce = m_advanced.m_elasticConstant * correction;
                            }
                        }
                    }
                }
            }
            else
            {
                // First item shows up, but end of list is not visible
                m_hitMinBounds = true;
                m_hitMaxBounds = true;

                if (m_isHorizontal)
                {
                    m_components.m_content.anchoredPosition = new Vector2(m_padding, 0f);
                }
                else
                {
                    m_components.m_content.anchoredPosition = new Vector2(0f, -m_padding);
                }

                m_scrollSpeed = 0f;
            }
        }

        // check for rezero behaviour. We move the content back to 0,0 and offset all our items the
        // same amount so we appear to not have moved at all, this isnt done during auto scrolling
        // as it would introduce bugs with scrolling (since the user would not be on the grid itself)
        if (!m_isAutoScrolling)
        {
            if (m_isHorizontal)
            {
                if (m_components.m_content.anchoredPosition.x > k_rezeroThreshold)
                {
                    RezeroTranslate(new Vector3(-1f * k_rezeroThreshold, 0f, 0f));
                }
                else if (m_components.m_content.anchoredPosition.x < -k_rezeroThreshold)
                {
                    RezeroTranslate(new Vector3(k_rezeroThreshold, 0f, 0f));
                }
            }
            else
            {
                if (m_components.m_content.anchoredPosition.y > k_rezeroThreshold)
                {
                    RezeroTranslate(new Vector3(0f, -1f * k_rezeroThreshold, 0f));
                }
                else if (m_components.m_content.anchoredPosition.y < -k_rezeroThreshold)
                {
                    RezeroTranslate(new Vector3(0f, k_rezeroThreshold, 0f));
                }
            }
        }
    }

    /// <summary>
    /// Checks to see if we need to wrap around
    /// </summary>
    private void CheckWrapping()
    {
        UIScrollerItem item = null;
        RectTransform rt = null;

        List<UIScrollerItem> newUnclipped = new List<UIScrollerItem>();
        List<UIScrollerItem> newBackClipped = new List<UIScrollerItem>();
        List<UIScrollerItem> newFrontClipped = new List<UIScrollerItem>();
        bool itemUsed = false;

        // collect all the unclipped elements
        for (int i = 0; i < m_itemCount; ++i)
        {
            newUnclipped.Add(m_itemList[i]);
        }

        if (m_isHorizontal)
        {
            // Recycle boundaries sit itemBuffer items (less half an item) outside the viewport.
            // Example: buffer 1, width 100, spacing 10 gives rightBound = -50 - 10 = -60 and
            // leftBound = viewport width + 50.
            float rightBound = (-m_itemWidth * (m_advanced.m_itemBuffer - 0.5f)) - m_spacing * m_advanced.m_itemBuffer;
            float leftBound = m_components.m_viewport.rect.width + m_itemWidth * (m_advanced.m_itemBuffer - 0.5f);

            // ===================================================================== //
            // Case: HORIZONTAL
            // ===================================================================== //
            for (int i = 0; i < newUnclipped.Count; i++)
            {
                // check if the item is back clipped
                item = newUnclipped[i];
                rt = item.RectTransform;
                float xMin = rt.rect.xMin * rt.localScale.x + rt.anchoredPosition.x + m_components.m_content.anchoredPosition.x;
                float xMax = rt.rect.xMax * rt.localScale.x + rt.anchoredPosition.x + m_components.m_content.anchoredPosition.x;

                // Only items on the side the content is moving away from are recycled, so an item
                // can't bounce between ends within one frame. On a non-looped list nothing is
                // moved past the final index.
                if (m_scrollSpeed <= 0f && xMax < rightBound)
                {
                    // if the final item number is less than the count minus one then we lazy spawn
                    // the final item here. We have to finish up with nxm - 1 so that we can make a
                    // decision about wrapping on the next run.
                    if (m_isLooped || newUnclipped[newUnclipped.Count - 1].Index < m_numberOfItems - 1)
                    {
                        // Removing the current entry shifts the rest down, so i is stepped back to
                        // avoid skipping the next item.
                        newUnclipped.RemoveAt(i);
                        newBackClipped.Add(item);
                        itemUsed = true;
                        i--;
                        continue;
                    }
                }

                // check if the item is front clipped
                if (m_scrollSpeed >= -0f && xMin > leftBound)
                {
                    // if the first item number is greater than zero then we lazy spawn the item here
                    if (m_isLooped || newUnclipped[0].Index > 0)
                    {
                        newUnclipped.RemoveAt(i);
                        newFrontClipped.Add(item);
                        itemUsed = true;
                        i--;
                    }
                }
            }
        }
        else
        {
            // ===================================================================== //
            // Case: VERTICAL
            // ===================================================================== //
            float topBound = -m_components.m_viewport.rect.height - (m_itemHeight * (m_advanced.m_itemBuffer - 0.5f)) - m_spacing * m_advanced.m_itemBuffer;
            float bottomBound = (m_itemHeight * (m_advanced.m_itemBuffer - 0.5f)) + m_spacing * m_advanced.m_itemBuffer;
            for (int i = 0; i < newUnclipped.Count; i++)
            {
                // check if the item is back clipped
                item = newUnclipped[i];
                rt = item.RectTransform;
                float yMin = rt.rect.yMin * rt.localScale.y + rt.anchoredPosition.y + m_components.m_content.anchoredPosition.y;
                float yMax = rt.rect.yMax * rt.localScale.y + rt.anchoredPosition.y + m_components.m_content.anchoredPosition.y;

                if (m_scrollSpeed <= 0f && yMax < topBound)
                {
                    // if the first item number is greater than zero then we lazy spawn the item here
                    if (m_isLooped || newUnclipped[0].Index > 0)
                    {
                        newUnclipped.RemoveAt(i);
                        newFrontClipped.Add(item);
                        itemUsed = true;
                        i--;
                        continue;
                    }
                }

                // check if the item is front clipped
                if (m_scrollSpeed >= 0f && yMin > bottomBound)
                {
                    // if the final item number is less than the count minus one then we lazy spawn
                    // the final item here. We have to finish up with nxm - 1 so that we can make a
                    // decision about wrapping on the next run.
                    if (m_isLooped || newUnclipped[newUnclipped.Count - 1].Index < m_numberOfItems - 1)
                    {
                        newUnclipped.RemoveAt(i);
                        newBackClipped.Add(item);
                        itemUsed = true;
                        i--;
                    }
                }
            }
        }

        // rebuild the scroller
        if (itemUsed)
        {
            // If every item was clipped at once, as a large wheel step can do, the list is rebuilt
            // from the last recorded first index instead.
            if (newUnclipped.Count > 0)
            {
                RebuildScroller(newUnclipped, newBackClipped, newFrontClipped);
            }
            else
            {
                // This is a failsafe in case every item was clipped in one go,
                // which can happen with mouse scrolling on large lists
                ResetToLastSafeIndex();
            }
        }
    }
    #endregion

    #region Expand Logic
    /// <summary>
    /// Checks the expaning item to make sure it abides by the screen's bounds
    /// </summary>
    private void CheckExpandingItemBounds()
    {
        if (Time.unscaledTime > m_expansionTimer)
        {
            m_expandingItem = null;
            m_hasExpandingItem = false;
        }
        else
        {
            RectTransform rt = m_expandingItem.RectTransform;

            if (m_isHorizontal)
            {
                float min = 0;
                float max = m_components.m_viewport.rect.width;
                float xMin = rt.rect.xMin * rt.localScale.x + rt.anchoredPosition.x + m_components.m_content.anchoredPosition.x;
                float xMax = rt.rect.xMax * rt.localScale.x + rt.anchoredPosition.x + m_components.m_content.anchoredPosition.x;

                // Drags the content by the overflow so the expanding item's nearer edge lines up
                // with the viewport edge.
                if (xMin < min)
                {
                    Drag(min - xMin);
                }
                else if (xMax > max)
                {
                    Drag(max - xMax);
                }
            }
            else
            {
                float max = -m_components.m_viewport.rect.height;
                float min = 0f;
                float yMin = rt.rect.yMin * rt.localScale.y + rt.anchoredPosition.y + m_components.m_content.anchoredPosition.y;
                float yMax = rt.rect.yMax * rt.localScale.y + rt.anchoredPosition.y + m_components.m_content.anchoredPosition.y;

                if (yMin < max)
                {
                    Drag(max - yMin);
                }
                else if (yMax > min)
                {
                    Drag(min - yMax);
                }
            }
        }
    }
    #endregion

    #region Miscellaneous
    /// <summary>
    /// Callback for when an item's dimensions change
    /// </summary>
    /// <param name="item"></param>
    private void OnItemDimensionsChanged(UIScrollerItem item)
    {
        int indexOf = -1;
        // The last item is never searched, as nothing follows it that would need moving.
        for (int i = 0; i < m_itemCount - 1; ++i)
        {
            if (m_itemList[i] == item)
            {
                indexOf = i;
                break;
            }
        }

        if (indexOf >= 0)
        {
            RectTransform previous = null;

            if (m_isHorizontal)
            {
                // Every item after the resized one is pushed along using its predecessor's
                // position plus its width and spacing.
                for (int i = indexOf + 1; i < m_itemCount; ++i)
                {
                    previous = m_itemList[i - 1].RectTransform;
                    m_itemList[i].RectTransform.anchoredPosition = new Vector2(previous.anchoredPosition.x + previous.rect.width + m_spacing, m_anchoredPosition.y);
                }
            }
            else
            {
                for (int i = indexOf + 1; i < m_itemCount; ++i)
                {
                    previous = m_itemList[i - 1].RectTransform;
                    m_itemList[i].RectTransform.anchoredPosition = new Vector2(m_anchoredPosition.x, previous.anchoredPosition.y - previous.rect.height - m_spacing);
                }
            }
        }
    }

    /// <summary>
    /// Callback for when an item gets expanded
    /// </summary>
    /// <param name="item">The item that is being expanded</param>
    private void OnItemExpaned(UIScrollerItem item)
    {
        for (int i = 0; i < m_itemCount; ++i)
        {
            if (m_itemList[i] != item)
            {
                if (!m_advanced.m_allowMultipleExpaned)
                {
                    m_itemList[i].Expand(false);
                }
            }
            else
            {
                if (m_advanced.m_itemExpansionTime > 0f)
                {
                    m_expandingItem = m_itemList[i];
                    m_hasExpandingItem = true;
                    // The expanding item is kept inside the viewport until this time passes, then
                    // tracking ends.
                    m_expansionTimer = Time.unscaledTime + m_advanced.m_itemExpansionTime;
                }
            }
        }
    }

    /// <summary>
    /// Callback for when an item is selected
    /// </summary>
    /// <param name="index">The index of the item that is selected</param>
    private void OnItemSelected(int index)
    {
        for (int i = 0; i < m_itemCount; ++i)
        {
            // Other items are deselected. The selected index is only kept if the matching drawn
            // item reports itself selected, so a deselect clears it to -1.
            if (m_itemList[i].Index != index)
            {
                // this is a hack that calls select without a callback
                m_itemList[i].Select(false, true);
            }
            else if (m_itemList[i].IsSelected)
            {
                m_selectedIndex = index;
            }
            else
            {
                m_selectedIndex = -1;
            }
        }
    }
    #endregion
    #endregion

    #region Universal Methods
    /// <summary>
    /// Rezeros the positioning of the content by shifing it to 0,0 and translating all other
    /// items by the same amount to negate the effects of doing so.
    /// </summary>
    /// <param name="correction">The amount to correct in the x and y axi</param>
    private void RezeroTranslate(Vector3 correction)
    {
        m_components.m_content.Translate(correction * m_camFactor);

        for (int i = 0; i < m_itemCount; ++i)
        {
            m_itemList[i].RectTransform.Translate(-correction * m_camFactor);
        }
    }

    /// <summary>
    /// Resets the scroller to its last safe index
    /// </summary>
    private void ResetToLastSafeIndex()
    {
        m_components.m_content.anchoredPosition = Vector2.zero;

        List<UIScrollerItem> unclipped = new List<UIScrollerItem>();
        List<UIScrollerItem> backClipped = new List<UIScrollerItem>();
        List<UIScrollerItem> frontClipped = new List<UIScrollerItem>();

        for (int i = 0; i < m_itemCount; ++i)
        {
            UIScrollerItem item = m_itemList[i];
            RectTransform rt = item.RectTransform;

            SetItemIndex(item, m_lastSafeIndex + i);

            if (i == 0)
            {
                rt.anchoredPosition = m_anchoredPosition;
                unclipped.Add(item);
            }
            else
            {
                frontClipped.Add(item);
            }
        }

        RebuildScroller(unclipped, backClipped, frontClipped);
    }

    /// <summary>
    /// Rebuilds the scroller, placing the clipped items either side of the unclipped ones.
    /// </summary>
    /// <param name="unclipped">The unclipped items</param>
    /// <param name="backClipped">The items to clip at the back</param>
    /// <param name="frontClipped">The items to clip at the front</param>
    private void RebuildScroller(List<UIScrollerItem> unclipped, List<UIScrollerItem> backClipped, List<UIScrollerItem> frontClipped)
    {
        // move any front-clipped elements that would go below index 0 to the back if we aren't looping
        if (!m_isLooped)
        {
            // Without looping, items that would be given indices below 0 or at m_numberOfItems and
            // above go to the other end, so every pooled item keeps a valid index.
            for (int i = 0; i < frontClipped.Count; i++)
            {
                if (unclipped[0].Index - i - 1 < 0)
                {
                    backClipped.Add(frontClipped[i]);
                    frontClipped.RemoveAt(i);
                    i--;
                }
            }

            // move any back-clipped elements that would go past index N-1 to the front if we aren't looping
            for (int i = 0; i < backClipped.Count; i++)
            {
                if (unclipped[unclipped.Count - 1].Index + i + 1 >= m_numberOfItems)
                {
                    frontClipped.Add(backClipped[i]);
                    backClipped.RemoveAt(i);
                    i--;
                }
            }
        }

        // ===================================================================== //
        // Clipped Front
        // ===================================================================== //
        int frontCount = frontClipped.Count;
        // Front-clipped items are placed one at a time before the current first item, each taking
        // the index one lower, so the positions chain outwards.
        for (int i = 0; i < frontCount; ++i)
        {
            RectTransform currentRT = frontClipped[0].RectTransform;
            RectTransform firstUnclippedRT = unclipped[0].RectTransform;
            int newDisplayedIndex = unclipped[0].Index - 1;
            if (newDisplayedIndex < 0)
            {
                if (m_isLooped)
                {
                    // Loop around
                    newDisplayedIndex += m_numberOfItems;
                }
                else
                {
                    // Don't go off the end
                    newDisplayedIndex = 0;
                }
            }
            SetItemIndex(frontClipped[0], newDisplayedIndex);

            // Move the item to the correct position
            if (m_isHorizontal)
            {
                currentRT.anchoredPosition = new Vector2(firstUnclippedRT.anchoredPosition.x - currentRT.rect.width * currentRT.localScale.x - m_spacing, m_anchoredPosition.y);
            }
            else
            {
                currentRT.anchoredPosition = new Vector2(m_anchoredPosition.x, firstUnclippedRT.anchoredPosition.y + currentRT.rect.height * currentRT.localScale.y + m_spacing);
            }

            // Re-add the item element to the correct list
            unclipped.Insert(0, frontClipped[0]);
            frontClipped.RemoveAt(0);
        }

        // ===================================================================== //
        // Clipped Back
        // ===================================================================== //
        frontCount = backClipped.Count;
        // The same for the back: each item is placed after the current last item with the next
        // higher index, wrapping to 0 when looped.
        for (int i = 0; i < frontCount; ++i)
        {
            RectTransform currentRT = backClipped[0].RectTransform;
            RectTransform lastUnclippedRT = unclipped[unclipped.Count - 1].RectTransform;
            int newDisplayedIndex = unclipped[unclipped.Count - 1].Index + 1;
            if (newDisplayedIndex >= m_numberOfItems)
            {
                if (m_isLooped)
                {
                    // Loop around
                    newDisplayedIndex -= m_numberOfItems;
                }
                else
                {
                    // Don't go off the end
                    newDisplayedIndex = m_numberOfItems - 1;
                }
            }
            SetItemIndex(backClipped[0], newDisplayedIndex);

            // Move the item to the correct position
            if (m_isHorizontal)
            {
                currentRT.anchoredPosition = new Vector2(lastUnclippedRT.anchoredPosition.x + lastUnclippedRT.rect.width * currentRT.localScale.x + m_spacing, m_anchoredPosition.y);
            }
            else
            {
                currentRT.anchoredPosition = new Vector2(m_anchoredPosition.x, lastUnclippedRT.anchoredPosition.y - lastUnclippedRT.rect.height * currentRT.localScale.y - m_spacing);
            }

            // Re-add the item element to the correct list
            unclipped.Add(backClipped[0]);
            backClipped.RemoveAt(0);
        }

        // The rebuilt list becomes the pool in on-screen order; element 0 is always the lowest
        // drawn position, and its index is kept as the recovery point for ResetToLastSafeIndex.
        m_itemList = unclipped;
        m_lastSafeIndex = m_itemList[0].Index;
    }

    /// <summary>
    /// Checks the item count. This is used to handle the "short" case where we have less items in our
    /// list than we instaniate prior to remove unclipped items.
    /// </summary>
    private void CheckItemCount()
    {
        // Pooled items past the list length are deactivated, which is how lists shorter than the
        // pool are shown.
        m_itemCount = m_itemList.Count;
        for (int i = 0; i < m_itemCount; ++i)
        {
            if (i >= m_numberOfItems)
            {
                m_itemList[i].gameObject.SetActive(false);
            }
            else if (!m_itemList[i].gameObject.activeSelf)
            {
                m_itemList[i].gameObject.SetActive(true);
            }
        }

        // if the number of items do not fill out the viewport space then we count as short
        if (m_advanced.m_useShortBehaviour)
        {
            // A list is short when it has fewer entries than pooled items; Update skips all input
            // and movement for short lists.
            m_isShort = m_numberOfItems < m_itemCount;
            if (m_isShort)
            {
                m_components.m_content.anchoredPosition = !m_isHorizontal ? new Vector2(0f, -m_padding) : new Vector2(m_padding, 0f);
                float length = 0f;
                float last = 0f;
                for (int i = 0; i < m_itemList.Count; ++i)
                {
                    m_itemList[i].Index = i;
                    m_itemList[i].RectTransform.anchoredPosition = !m_isHorizontal ? new Vector2(m_anchoredPosition.x, -length) : new Vector2(length, m_anchoredPosition.y);

                    if (m_isHorizontal)
                    {
                        length = m_itemList[i].RectTransform.anchoredPosition.x + m_itemList[i].RectTransform.rect.width + m_spacing;
                    }
                    else
                    {
                        length = -m_itemList[i].RectTransform.anchoredPosition.y + m_itemList[i].RectTransform.rect.height + m_spacing;
                    }

                    if (m_itemList[i].gameObject.activeSelf)
                    {
                        last = length - (m_isHorizontal ? -m_spacing : m_spacing);
                    }
                }

                // If the laid-out items reach past the viewport less padding, the list is treated
                // as a normal scroller again, limited to m_numberOfItems items.
                if (last > m_viewportSize - m_padding)
                {
                    m_isShort = false;
                    m_itemCount = m_numberOfItems;
                }

                if (m_isShort)
                {
                    switch (m_advanced.m_shortAlignment)
                    {
                        case ShortAlignment.LeftOrTop:
                            break;

                        case ShortAlignment.Middle:
                            // Middle centres the occupied length in the viewport. Example: last =
                            // 300 and viewport 500 give x = -150 + 250 = 100.
                            m_components.m_content.anchoredPosition = !m_isHorizontal ? new Vector2(0f, last / 2f - m_viewportSize / 2f)
                                                                                      : new Vector2(-last / 2f + m_viewportSize / 2f, 0f);
                            break;

                        case ShortAlignment.RightOrBottom:
                            m_components.m_content.anchoredPosition = !m_isHorizontal ? new Vector2(0f, last - m_viewportSize + m_padding)
                                                                                      : new Vector2(-last + m_viewportSize - m_padding, 0f);
                            break;
                    }
                }
            }
        }
    }
    #endregion

    #region Coroutines
    /// <summary>
    /// Sets up the scroller at the end of the frame
    /// </summary>
    private IEnumerator SetupNextFrame()
    {
        yield return new WaitForEndOfFrame();
        Setup();
    }

    /// <summary>
    /// Rebuilds the scroller next frame
    /// </summary>
    private IEnumerator RebuildNextFrame()
    {
        // Setup is cleared at once so Update stops touching the items before they are destroyed at
        // the end of the frame.
        m_isSetup = false;
        m_expandingItem = null;
        m_hasExpandingItem = false;
        m_scrollSpeed = 0f;
        m_elasticForce = 0f;

        yield return new WaitForEndOfFrame();

        int N = m_itemList.Count;
        for (int i = 0; i < N; ++i)
        {
            // Always removes element 0, so N iterations empty the list from the front.
            Destroy(m_itemList[0].gameObject);
            m_itemList.RemoveAt(0);
        }

        m_itemList.Clear();
        Setup();
    }
    #endregion
}
