/*
 * Places a UI callout at a viewport point, with a pointer arrow on the side facing that point, and
 * can re-track a world transform every frame. SetPosition converts world positions to viewport
 * space and picks a side automatically when asked. It then anchors and rotates the pointer for
 * that side. Finally it pivots the background at the same anchor and pins it to the point, shifted
 * by the offset distance. CalculatePointerPosition picks the side from the point's distance to the
 * screen centre, using the two thresholds held on DialogManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour 
{
    public enum DialogPosition
    {
        AUTO,
        UP,
        UPPER_RIGHT,
        RIGHT,
        LOWER_RIGHT,
        DOWN,
        LOWER_LEFT,
        LEFT,
        UPPER_LEFT
    }

    public Image pointer;
    public Image backgroundParent;
    public Vector2 arrowOffsetCorrection;

    public bool followTransform; 
    public float offsetFollowDistance;
    
    /// <summary>
    /// Update follows this target while followTransform is set. If the target is destroyed, the
    /// dialog hides itself.
    /// </summary>
    private Transform transformToFollow;

    private RectTransform rectTransform;

    /// <summary>
    /// This is the side passed to SetFollowTransform and reused on every follow update. AUTO makes
    /// the side be recomputed each frame.
    /// </summary>
    private DialogPosition dialogPosition;

    void Update()
    {
        // followTransform is public and can be on before any target is set; in that case the
        // dialog hides on the first frame.
        if (followTransform)
        {
            if (transformToFollow != null)
            {
                SetPosition(transformToFollow.position, true, offsetFollowDistance, dialogPosition);
            }
            else
            {
                gameObject.SetActive(false);
                return;
            }
        }

    }

    public void SetFollowTransform(Transform _transform, float _offsetDistance, DialogPosition _dialogPosition = DialogPosition.AUTO)
    {
        offsetFollowDistance = _offsetDistance;
        transformToFollow = _transform;
        followTransform = true;
        dialogPosition = _dialogPosition;
    }
    
    public void SetPosition(Vector3 _position, bool _isWorldPosition, float _offsetDistance, DialogPosition _forcedPosition)
    {   
        DialogPosition vPosition = _forcedPosition;

        if (_isWorldPosition)
        {
            // ScreenResolutionChanger.RtCamera, when set, takes precedence over Camera.main. Only
            // x and y of the viewport result are used later.
            if (ScreenResolutionChanger.RtCamera != null)
            {
                _position = ScreenResolutionChanger.RtCamera.WorldToViewportPoint(_position);
            }
            else
            {
                _position = Camera.main.WorldToViewportPoint(_position);    
            }
        }
        
        if(vPosition == DialogPosition.AUTO)
        {
            vPosition = this.CalculatePointerPosition(_position);
        }
            
        // Stays (0,0) if no case matches. The background is then pivoted at its lower-left corner
        // and the pointer is left untouched.
        Vector2 anchor = new Vector2();

        switch (vPosition)
        {

            // UP puts the pointer at the bottom-centre of the dialog (anchor 0.5,0), nudged by
            // arrowOffsetCorrection.y. That anchor later becomes the background pivot, so the body
            // extends upward from the point.
            case DialogPosition.UP:
                anchor = new Vector2(0.5f, 0);
                pointer.rectTransform.anchorMax = anchor;
                pointer.rectTransform.anchorMin = anchor;
                pointer.rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, -45));
                pointer.rectTransform.anchoredPosition = new Vector2(0, arrowOffsetCorrection.y);
                
                break;

            case DialogPosition.DOWN:
                anchor = new Vector2(0.5f, 1);
                pointer.rectTransform.anchorMax = anchor;
                pointer.rectTransform.anchorMin = anchor;
                pointer.rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, 135));
                pointer.rectTransform.anchoredPosition = new Vector2(0, -arrowOffsetCorrection.y);
                
                break;

            // LEFT uses the midpoint of the right edge, so the body extends to the left of the
            // point. The pointer is pulled inward by arrowOffsetCorrection.x.
            case DialogPosition.LEFT:
                anchor = new Vector2(1, 0.5f);
                pointer.rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, 45));
                pointer.rectTransform.anchorMax = anchor;
                pointer.rectTransform.anchorMin = anchor;
                pointer.rectTransform.anchoredPosition = new Vector2(-arrowOffsetCorrection.x, 0);
                
                break;

            case DialogPosition.RIGHT:
                anchor = new Vector2(0, 0.5f);
                pointer.rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, -135));
                pointer.rectTransform.anchorMax = anchor;
                pointer.rectTransform.anchorMin = anchor;
                pointer.rectTransform.anchoredPosition = new Vector2(arrowOffsetCorrection.x, 0);

                break;

            // The diagonal cases anchor at a corner and shift the pointer sideways by half its
            // scaled width plus the x correction, so it sits beside the corner. Example: width 40
            // at scale 1 with a correction of 5 gives an x offset of -25 here.
            case DialogPosition.LOWER_LEFT:
                anchor = new Vector2(1, 1);
                pointer.rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, 135));
                pointer.rectTransform.anchorMax = anchor;
                pointer.rectTransform.anchorMin = anchor;
                pointer.rectTransform.anchoredPosition = new Vector2(-(pointer.rectTransform.sizeDelta.x*pointer.rectTransform.localScale.x)/2 - arrowOffsetCorrection.x, -arrowOffsetCorrection.y);

                break;

            case DialogPosition.LOWER_RIGHT:
                anchor = new Vector2(0, 1);
                pointer.rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, 135));
                pointer.rectTransform.anchorMax = anchor;
                pointer.rectTransform.anchorMin = anchor;
                pointer.rectTransform.anchoredPosition = new Vector2((pointer.rectTransform.sizeDelta.x*pointer.rectTransform.localScale.x)/2 + arrowOffsetCorrection.x, -arrowOffsetCorrection.y);

                break;

            case DialogPosition.UPPER_LEFT:
                anchor = new Vector2(1, 0);
                pointer.rectTransform.anchorMax = anchor;
                pointer.rectTransform.anchorMin = anchor;
                pointer.rectTransform.anchoredPosition = new Vector2(-(pointer.rectTransform.sizeDelta.x*pointer.rectTransform.localScale.x)/2 - arrowOffsetCorrection.x, arrowOffsetCorrection.y);
                pointer.rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, -45));

                break;

            case DialogPosition.UPPER_RIGHT:
                anchor = new Vector2(0, 0);
                pointer.rectTransform.anchorMax = anchor;
                pointer.rectTransform.anchorMin = anchor;
                pointer.rectTransform.anchoredPosition = new Vector2((pointer.rectTransform.sizeDelta.x*pointer.rectTransform.localScale.x)/2 + arrowOffsetCorrection.x, arrowOffsetCorrection.y);
                pointer.rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, -45));

                break;
        }


        // The offset moves the body away from the point along the anchor direction. With offset
        // 20, anchor (0.5,0) gives anchoredPosition (0,20), and anchor (1,1) gives (-20,-20).
        backgroundParent.rectTransform.pivot = anchor;
        backgroundParent.rectTransform.anchoredPosition = new Vector2(-(anchor.x - 0.5f) * 2 * _offsetDistance, -(anchor.y - 0.5f) * 2 * _offsetDistance);
        // Equal min and max anchors pin the background to one point in normalized coordinates. So
        // _position must already be in 0..1 viewport space when _isWorldPosition is false.
        backgroundParent.rectTransform.anchorMin = new Vector2(_position.x, _position.y);
        backgroundParent.rectTransform.anchorMax = new Vector2(_position.x, _position.y);
    }

    private DialogPosition CalculatePointerPosition(Vector3 _viewport)
    {
        DialogPosition vPosition;

        // tangent is how much the point's horizontal and vertical distances from the centre
        // differ. A value near zero means the point lies close to a diagonal.
        float tangent = Mathf.Abs(Mathf.Abs(_viewport.x - 0.5f) - Mathf.Abs(_viewport.y - 0.5f));
        // Points within centerTolerancePercentage of the centre on both axes get UP. For example,
        // (0.55,0.45) gives UP.
        if (Mathf.Abs(_viewport.x - 0.5f) < DialogManager.centerTolerancePercentage && Mathf.Abs(_viewport.y - 0.5f) < DialogManager.centerTolerancePercentage)
        {
            vPosition = DialogPosition.UP;
        }

        //diagonais UPPER_LEFT | UPPER_RIGHT | LOWER_LEF | LOWER_RIGHT
        else if (tangent < DialogManager.diagonalThreshold)
        {
            // A point right of centre gets its dialog on the left, and a point below centre gets
            // it above. For example, (0.8,0.25) has distances 0.3 and 0.25, which differ by 0.05 <
            // 0.1, so the result is UPPER_LEFT.
            if (_viewport.x > 0.5f)
            {
                if (_viewport.y < 0.5f)
                {
                    vPosition = DialogPosition.UPPER_LEFT;
                }
                else
                {
                    vPosition = DialogPosition.LOWER_LEFT;
                }
            }
            else
            {
                if (_viewport.y < 0.5f)
                {
                    vPosition = DialogPosition.UPPER_RIGHT;
                }
                else
                {
                    vPosition = DialogPosition.LOWER_RIGHT;
                }
            }
        }
        //laterais LEFT | RIGHT
        else if (Mathf.Abs(_viewport.x - 0.5f) > Mathf.Abs(_viewport.y - 0.5f))
        {
            // Here the horizontal distance dominates. For example, (0.9,0.55) has distances 0.4
            // and 0.05, so LEFT keeps the body toward the screen middle.
            if (_viewport.x > 0.5f)
            {
                vPosition = DialogPosition.LEFT;
            }
            else
            {
                vPosition = DialogPosition.RIGHT;
            }
        }
        //cima baixo | UP | DOWN
        else
        {
            // The remaining points are vertically dominant. Points below the centre get UP and
            // points above it get DOWN.
            if (_viewport.y < 0.5f)
            {
                vPosition = DialogPosition.UP;

            }
            else
            {
                vPosition = DialogPosition.DOWN;

            }    
        }

        return vPosition;
    }
    
    public void Close()
    {
        // This only deactivates the dialog; the instance made by DialogManager stays alive.
        gameObject.SetActive(false);
    }
}
