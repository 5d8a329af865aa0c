/*
 * Animated tutorial pointer that is placed on whichever HUD is active: the city HUD, else the map
 * HUD, else a combat HUD found in the scene. SetupArrow follows a UI element and calls back to the
 * tutorial helper when the given button is clicked. The StartArrow3D overloads either track a
 * world object projected through the render camera, or loop a move from one world object to
 * another. The tracking coroutines restart themselves every frame, so they run until stopped from
 * outside, for example by StopAllCoroutines.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using Reborn.TaskManaging;
using GFF.EventRepository;

public class TutorialArrow : MonoBehaviour
{
    public Image arrow;
    private RectTransform cached;
    private RectTransform myRectTransform;
    private Transform targetCachedTransform;
    private Transform sourceCachedTransform;

    private RebornButton button;
    /// <summary>
    /// Canvas camera of the chosen HUD; when it is null, viewport points map straight to screen
    /// pixels.
    /// </summary>
    private Camera hudCamera;
    private Camera mainCamera;
    private float yOffset;

    private void Awake()
    {
        myRectTransform = GetComponent<RectTransform>();
    }

    public void SetupArrow(GameObject _target, RebornButton _button, float _yOffset)
    {
        Transform newParent = null;

        // A HUD is only picked when its root object is active in the hierarchy. If none is found,
        // the parent stays null and the arrow is moved to the scene root.
        if (CityHud.Instance != null && CityHud.Instance.transform.root.gameObject.activeInHierarchy)
        {
            newParent = CityHud.Instance.transform;
        }
        else if (MapHud.Instance != null && MapHud.Instance.transform.root.gameObject.activeInHierarchy)
        {
            newParent = MapHud.Instance.transform;

            if (hudCamera == null)
            {
                hudCamera = MapHud.Instance.GetComponent<Canvas>().worldCamera;
            }
        }
        else
        {
            NewCombatHud newCombatHud = FindObjectOfType<NewCombatHud>();
            if (newCombatHud != null)
            {
                newParent = newCombatHud.transform;

                if (hudCamera == null)
                {
                    hudCamera = newCombatHud.GetComponent<Canvas>().worldCamera;
                }
            }
        }

        // With no button given, the target itself must carry a RebornButton, since its click event
        // is subscribed below.
        if (_button == null)
        {
            _button = _target.GetComponent<RebornButton>();
        }

        button = _button;
        yOffset = _yOffset;

        cached = _target.GetComponent<RectTransform>();
        myRectTransform.SetParent(newParent, false);
        arrow.rectTransform.localPosition = Vector3.zero;
        // Bobs the arrow image 50 units up over half a second and then back, looping forever,
        // relative to where it starts.
        arrow.rectTransform.DOLocalMoveY(50f, 0.5f).SetRelative().SetLoops(-1, LoopType.Yoyo);

        button.OnClickEvent += EndArrow;
        arrow.gameObject.SetActive(false);

        StartCoroutine(CustomUpdateUI());
    }

    public void SetupSimple()
    {
        arrow.rectTransform.localPosition = Vector3.zero;
        arrow.rectTransform.DOLocalMoveY(50f, 0.5f).SetRelative().SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Each pass places the arrow at the target, adds yOffset to the anchored Y, waits for the end
    /// of the frame, shows the arrow and then starts a new pass.
    /// </summary>
    private IEnumerator CustomUpdateUI()
    {
        myRectTransform.position = myRectTransform.InverseTransformDirection(cached.position);
        myRectTransform.anchoredPosition = new Vector2(myRectTransform.anchoredPosition.x, myRectTransform.anchoredPosition.y + yOffset);

        yield return new WaitForEndOfFrame();

        arrow.gameObject.SetActive(true);
        StartCoroutine(CustomUpdateUI());
    }

    /// <summary>
    /// Unsubscribes itself and hands control to the helper, which stops the helper's current arrow,
    /// restores buttons and resumes the stage.
    /// </summary>
    private void EndArrow(GameObject _source)
    {
        if (button != null)
        {
            button.OnClickEvent -= EndArrow;
        }

        GameFSM.tutorialHelper.EndArrowAndResume();
    }

    #region 3D Arrow
    public void StartArrow3D(GameObject _target, float _yOffset)
    {
        CommonShowArrow(_yOffset);

        targetCachedTransform = _target.transform;

        arrow.gameObject.SetActive(true);
        arrow.transform.localPosition = Vector3.zero;

        // The vertical offset, passed through the target's InverseTransformDirection, is added to
        // the target's world position before projecting with the render camera.
        Vector3 viewportTarget = mainCamera.WorldToViewportPoint(targetCachedTransform.position + targetCachedTransform.InverseTransformDirection(Vector3.up * yOffset));

        myRectTransform.position = ViewportToScreenPoint(viewportTarget);
        // SetUpdate(true) runs the bob on unscaled time, so it keeps moving when timeScale is
        // zero.
        arrow.rectTransform.DOLocalMoveY(50f, 0.5f).SetRelative().SetUpdate(true).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);

        // Unity cannot start coroutines on an inactive object, so tracking only starts when this
        // one is active.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(CustomUpdate3D());
        }
    }

    public void StartArrow3D(GameObject _source, GameObject _target, float _yOffset)
    {
        CommonShowArrow(_yOffset);

        sourceCachedTransform = _source.transform;
        targetCachedTransform = _target.transform;

        Vector3 viewportSource = mainCamera.WorldToViewportPoint(sourceCachedTransform.position + sourceCachedTransform.InverseTransformDirection(Vector3.up * yOffset));
        viewportSource.z = 0;
        arrow.rectTransform.position = ViewportToScreenPoint(viewportSource);

        Vector3 vTarget = mainCamera.WorldToViewportPoint(targetCachedTransform.position + targetCachedTransform.InverseTransformDirection(Vector3.up * yOffset));
        vTarget.z = 0;
        Vector3 sTarget = ViewportToScreenPoint(vTarget);

        // Moves the arrow from the source's screen point to the target's in 1.7 seconds,
        // restarting from the source on each loop. Both points are computed once, so objects that
        // move afterwards are not followed.
        arrow.rectTransform.DOMove(sTarget, 1.7f).SetLoops(-1);
    }

    /// <summary>
    /// Setup shared by the 3D modes. It picks the parent and canvas camera as SetupArrow does,
    /// takes the render camera from ScreenResolutionChanger once, and drops any UI button
    /// subscription so a click no longer ends the arrow.
    /// </summary>
    private void CommonShowArrow(float _yOffset)
    {
        Transform parent = null;
        if (CityHud.Instance != null && CityHud.Instance.transform.root.gameObject.activeInHierarchy)
        {
            parent = CityHud.Instance.transform;
            hudCamera = CityHud.Instance.GetComponent<Canvas>().worldCamera;
        }
        else if (MapHud.Instance != null && MapHud.Instance.transform.root.gameObject.activeInHierarchy)
        {
            parent = MapHud.Instance.transform;
            hudCamera = MapHud.Instance.GetComponent<Canvas>().worldCamera;
        }
        else
        {
            NewCombatHud newCombatHud = FindObjectOfType<NewCombatHud>();
            if (newCombatHud != null)
            {
                parent = newCombatHud.transform;
                hudCamera = newCombatHud.GetComponent<Canvas>().worldCamera;
            }
        }

        if (mainCamera == null)
        {
            mainCamera = ScreenResolutionChanger.RtCamera;
        }

        if (button != null)
        {
            button.OnClickEvent -= EndArrow;
        }
        button = null;
        myRectTransform.SetParent(parent, false);
        yOffset = _yOffset;
    }

    IEnumerator CustomUpdate3D()
    {
        Vector3 onViewportCoordinates = mainCamera.WorldToViewportPoint(targetCachedTransform.position + targetCachedTransform.InverseTransformDirection(Vector3.up * yOffset));
        myRectTransform.position = ViewportToScreenPoint(onViewportCoordinates);

        yield return new WaitForEndOfFrame();

        StartCoroutine(CustomUpdate3D());
    }

    private Vector3 ViewportToScreenPoint(Vector3 _viewport)
    {
        if (hudCamera != null)
        {
            Vector3 pos = hudCamera.ViewportToWorldPoint(_viewport);
            // The depth is set to twice the near clip plane in front of the HUD camera's position.
            pos.z = hudCamera.transform.position.z + hudCamera.nearClipPlane * 2;
            return pos;
        }
        else
        {
            // Without a HUD camera, viewport (0.5, 0.5) becomes the screen centre, for example
            // (960, 540) on a 1920x1080 screen.
            return new Vector3(_viewport.x * Screen.width, _viewport.y * Screen.height, 0);
        }

    }

    #endregion
}
