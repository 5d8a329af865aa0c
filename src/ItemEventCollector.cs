/*
 * Forwards toggle calls and Index/IsSelected queries to another IItemEventListener component on
 * the same GameObject, found once in Awake; with none, toggles do nothing and queries return 0 and
 * false.
 */
using UnityEngine;

using ExtensionMethods;

public class ItemEventCollector : MonoBehaviour, IItemEventListener
{
    private IItemEventListener m_item;
    private bool m_hasItem;

    public int Index
    {
        get { return m_hasItem ? m_item.Index : 0; }
    }

    public bool IsSelected
    {
        get { return m_hasItem && m_item.IsSelected; }
    }

    private void Awake()
    {
        // Excluding itself stops calls from being forwarded back into this component.
        m_item = System.Array.Find(GetComponents<IItemEventListener>(), x => !ReferenceEquals(x, this));
        m_hasItem = (m_item != null);
    }

    public void ToggleExpanded()
    {
        if (m_hasItem)
        {
            m_item.ToggleExpanded();
        }
    }

    public void ToggleSelected()
    {
        if (m_hasItem)
        {
            m_item.ToggleSelected();
        }
    }
}
