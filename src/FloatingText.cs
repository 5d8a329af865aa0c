/*
 * A floating text label that, once opened on a target, drifts by displacement2D, fades out and
 * then deactivates itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Text))]
public class FloatingText : GFFUIFloat
{
    private Color initialColor;
    public float lifeTime = 1f;
    public float fadeTime = 0.2f;

    public Vector2 displacement2D = new Vector2(0, 2);

    private Text txt;

    protected override void Awake()
    {
        base.Awake();
        txt = GetComponent<Text>();
    }

    public override void Open(Transform _target)
    {
        base.Open(_target);

        offset2D = Vector2.zero;
        txt.color = initialColor;
        Color fadedCol = initialColor;
        fadedCol.a = 0;

        Sequence mySequence = DOTween.Sequence();
        mySequence.SetId(this);

        // With the default values, the drift runs linearly for 1.2 seconds and the fade runs from
        // 1.0 to 1.2 seconds; the drift's end closes the label.
        mySequence.Insert(0, DOTween.To(() => offset2D, x => offset2D = x, displacement2D, lifeTime + fadeTime).SetEase(Ease.Linear).OnComplete(() => {Close();}));
        mySequence.Insert(lifeTime, txt.DOColor(fadedCol, fadeTime));

        mySequence.Play();
    }

    public override void Close()
    {
        // Kills every tween tagged with this component without completing it, so closing early
        // also stops the drift and the fade.
        DOTween.Kill(this, false);
        gameObject.SetActive(false);
    }

    public void Setup(string _txt, Color _col)
    {
        txt.color = _col;
        txt.text = _txt;
        // Open restores this color every time, so Setup has to run before Open.
        initialColor = txt.color;
    }
}
