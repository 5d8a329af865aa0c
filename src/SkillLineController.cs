/*
 * Draws a sprite line on the ground at height 0.2 from the edge of one fighter marker to the edge
 * of a target. Update re-fits the line every frame, while the source marker is set and the target
 * marker or transform is set. Either Enable overload starts a DOTween that grows the line's length
 * factor from its current value to 1 over the animation time. AutoDestroy waits, then fades the
 * sprite and destroys the GameObject.
 */
using System.Collections;
using UnityEngine; 
using DG.Tweening;

/// <summary>
/// A line drawn with sprites between two markers, or a marker and a transform
/// </summary>
public class SkillLineController : MonoBehaviour
{
    private SpriteRenderer line;
    private FighterWorldMarker fromMarker;
    private FighterWorldMarker toMarker;
    private Transform toTransform;
    private float originalLineYScale;
    /// <summary>
    /// Multiplies the line's length; 1 gives the full length between the two radii.
    /// </summary>
    private float distanceAnimatedValue = 0f;
    private float animationTime = 0f;
    private bool autoSetColor = true;
    private Material material;
    Coroutine autoDestroyCoroutine;
    /// <summary>
    /// Enable sets this before activating the object. If Awake first runs because of that
    /// activation, the object therefore stays active instead of hiding itself.
    /// </summary>
    bool alreadyEnabled = false;

    void Awake()
    {
        line = GetComponent<SpriteRenderer>();
        originalLineYScale = line.transform.localScale.y;
        material = GetComponent<SpriteRenderer>().material;
        
        if (!alreadyEnabled) gameObject.SetActive(false);
    }

    public Tween Enable(FighterWorldMarker _from, Transform _to, float _animationTime = 0f)
    {
        alreadyEnabled = true;
        gameObject.SetActive(true);

        fromMarker = _from;
        toMarker = null;
        toTransform = _to;
        animationTime = _animationTime;

        Tween tween = null;
        // Only this overload returns the growth tween, so the caller can chain on it; without
        // animation it returns null.
        if (animationTime > 0f)
        {            
            tween = DOTween.To(() => distanceAnimatedValue, x => distanceAnimatedValue = x, 1f, animationTime);
        }
        else
        {
            distanceAnimatedValue = 1f;
        }

        // The source marker's radius is also used as the gap at the target transform's end.
        float targetRadius = fromMarker.GetRadius();
        Color color = fromMarker.GetCurrentColor();
        UpdateLine(line, fromMarker, toTransform, targetRadius, originalLineYScale, color, false);
        return tween;
    }

    public void Enable(FighterWorldMarker _from, FighterWorldMarker _to, float _animationTime = 0f)
    {
        alreadyEnabled = true;
        gameObject.SetActive(true);

        fromMarker = _from;
        toMarker = _to;
        // The target marker's transform is kept too, so Update can take the marker-to-marker path.
        toTransform = toMarker.transform;
        animationTime = _animationTime;

        if (animationTime > 0f)
        {
            DOTween.To(() => distanceAnimatedValue, x => distanceAnimatedValue = x, 1f, animationTime);
        }
        else
        {
            distanceAnimatedValue = 1f;
        }
        
        UpdateLine(line, fromMarker, toMarker, originalLineYScale, true);
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    // position != direction
    private void UpdateLine(SpriteRenderer _line, FighterWorldMarker _from, Transform _to, float _targetRadius, float _originalLineYScale, Color _color, bool _rotate)
    {
        float fromRadius = _from.GetRadius();
        // For example, the source at (0,0,0) with radius 1 and the target at (10,0,0) with a gap
        // of 1 give a start at (1,0.2,0), an end at (9,0.2,0), a length of 8 and an x scale of 8/5
        // = 1.6 times the length factor.
        Vector3 direction = _to.transform.position - _from.transform.position;
        Vector3 lineFromPosition = _from.transform.position + fromRadius * direction.normalized;
        lineFromPosition.y = 0.2f;

        Vector3 lineToPosition = _to.transform.position - _targetRadius * direction.normalized;
        lineToPosition.y = 0.2f;
        direction = lineToPosition - lineFromPosition;

        float finalDistanceScale = direction.magnitude / 5.0f;        

        _line.transform.position = lineFromPosition;

        float angle = Mathf.Atan2(direction.z, direction.x) * Mathf.Rad2Deg;
        // Atan2 gives the heading in the XZ plane. The 90° X rotation lays the sprite flat, and
        // the negated angle turns it to face the end point.
        _line.transform.eulerAngles = new Vector3(90, -angle, 0);
        _line.transform.localScale = new Vector3(finalDistanceScale * distanceAnimatedValue, _originalLineYScale, 0f);
        // After SetCustomColor, the line keeps its custom color instead of being recolored each
        // frame.
        if (autoSetColor) _line.color = _color;

        if (_rotate)
        {
            // Only the marker-to-marker path turns the target to face the source.
            _to.transform.LookAt(_from.transform.position);
        }

        // Sends the current x scale, which is the animated length, to the material's _Size
        // property.
        material.SetFloat("_Size", _line.transform.localScale.x);
    }


    private void UpdateLine(SpriteRenderer _line, FighterWorldMarker _from, FighterWorldMarker _to, float _originalLineYScale, bool _rotate)
    { 
        float targetRadius = _to.GetRadius();
        Color color = _from.GetCurrentColor();

        // The line takes the target's color; the source's color is only a starting value that this
        // replaces.
        if (autoSetColor)
            color = _to.GetCurrentColor();

        UpdateLine(_line, _from, _to.transform, targetRadius, _originalLineYScale, color, _rotate);
    }

    public void SetCustomColor(Color _newColor)
    {
        // Automatic coloring stays off for the rest of this line's life.
        autoSetColor = false;
        line.color = _newColor;
    }

    public void ChangeAlpha(float newAlpha)
    {
        Color c = line.color;
        c.a = newAlpha;
        line.color = c;
    }

    void Update()
    {
        // Re-fits the line each frame, so it follows moving markers and the growing length factor.
        if (fromMarker != null && toMarker != null)
        {
            UpdateLine(line, fromMarker, toMarker, originalLineYScale, true);
        }
        else if (fromMarker != null && toMarker == null && toTransform != null)
        {
            float targetRadius = fromMarker.GetRadius();
            Color color = fromMarker.GetCurrentColor();
            UpdateLine(line, fromMarker, toTransform, targetRadius, originalLineYScale, color, false);
        }
    }

    public void CancelAutoDestroy()
    {
        if (autoDestroyCoroutine != null)
            StopCoroutine(autoDestroyCoroutine);
    }

    public void AutoDestroy(float _time)
    {
        CancelAutoDestroy();
        // Calling it again restarts the countdown instead of running two countdowns.
        autoDestroyCoroutine = StartCoroutine(AutoDestroyCoroutine(_time));
    }

    public IEnumerator AutoDestroyCoroutine(float _time)
    {
        yield return new WaitForSeconds(_time);
        // The fade lasts half the growth animation time, or 0.3 s when there was none.
        if (animationTime > 0)
        {
            line.DOFade(0, animationTime / 2f).OnComplete(() => Destroy(gameObject));
        }
        else
        {
            line.DOFade(0, 0.3f).OnComplete(() => Destroy(gameObject));
        }
    }
}
