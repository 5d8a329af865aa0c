/*
 * Mesh effect that bends a UI Text along a curve. It shifts each vertex vertically according to
 * its horizontal place in the rect.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text), typeof(RectTransform))]
public class CurvedText : BaseMeshEffect
{

    private RectTransform rectTrans;

    public AnimationCurve curveForText = AnimationCurve.Linear(0, 0, 1, 10);
    public float curveMultiplier = 1;

    protected override void Awake()
    {
        base.Awake();

        rectTrans = GetComponent<RectTransform>();
        OnRectTransformDimensionsChange();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        rectTrans   = GetComponent<RectTransform>();
        OnRectTransformDimensionsChange();
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
        {

            return;
        }

        var vertex          = new UIVertex();
        float curveEnd      = curveForText.keys[curveForText.length - 1].time;
        float curveOffset   = rectTrans.rect.width * 0.5f;

        for (int i = 0; i < vh.currentVertCount; i++)
        {
            vh.PopulateUIVertex(ref vertex, i);
            // Adding half the width and dividing by the width maps centered positions from the
            // left edge to 0 and the right edge to 1. That value is then scaled to the curve's
            // last key time. Example: width 200 and x 0 give 0.5, which the default curve turns
            // into 5 times curveMultiplier.
            vertex.position.y += curveForText.Evaluate(curveEnd * ((vertex.position.x + curveOffset) / rectTrans.rect.width)) * curveMultiplier;
            vh.SetUIVertex(vertex, i);
        }
    }
}
