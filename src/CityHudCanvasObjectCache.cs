/*
 * Saves a transform's parent and layer and moves it onto the UIFront layer. ReturnToOriginalParent
 * later restores the saved layer and the saved parent.
 */
using UnityEngine;

public class CityHudCanvasObjectCache
{
    private Transform m_objectTransform = null;
    private Transform m_originalParent = null;
    private int m_originalLayer;

    public CityHudCanvasObjectCache(Transform transform)
    {
        m_objectTransform = transform;
        m_originalParent = transform.parent;
        m_originalLayer = m_objectTransform.gameObject.layer;
        m_objectTransform.MoveToLayer(LayerMask.NameToLayer("UIFront"));
    }

    public void ReturnToOriginalParent()
    {
        if (IsValid() == false)
        {
            return;
        }

        m_objectTransform.MoveToLayer(m_originalLayer);
        m_objectTransform.parent = m_originalParent;
    }

    public bool ContainThis(Transform transform)
    {
        return m_objectTransform == transform;
    }

    public bool IsValid()
    {
        // This is valid only while both the object and its recorded parent still exist. A
        // transform created without a parent can never be returned.
        return m_objectTransform != null && m_originalParent != null;
    }
}
