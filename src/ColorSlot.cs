using System;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;

/// <summary>
/// Toggle to support choosing a color for a tint.
/// </summary>
public class ColorSlot : Toggle
{
    // Visuals
    [SerializeField] Text m_name;
    [SerializeField] Image m_brushStroke;
    [SerializeField] UICustomizationItem m_item;

    // values
    bool m_isModified;
    bool m_isHidden;
    TintReward m_data;
    Color m_tint = Color.white;
    public bool IsModified { get { return m_isModified; } }
    public UICustomizationItem Item { get { return m_item; } }
    public int Amount { get { return m_item.Amount; } set { m_item.Amount = value; }}
    public TintReward Data { get { return m_data; } set { m_data = value; }}
    public Color Tint { get { return m_tint; } }

    protected override void Start()
    {
        if (Application.isPlaying)
        {
            string colorLabel = RebornLocalization.Get("_COLOR");
            // Slot numbers are one-based: the first sibling is labelled "<_COLOR> 1".
            int slotNumber = transform.GetSiblingIndex() + 1;
            if (m_name != null)
                m_name.text = string.Format("{0} {1}", colorLabel, slotNumber);
            // Starts from the item's tint so a slot that is never set still reports a colour.
            m_tint = m_item.Tint;
        }
    }

    public void SetTintMono(Color tint, TintType bottleType = TintType.None)
    {
        SetTint(tint, tint, tint, bottleType);
    }

    /// <summary>
    /// Set a tint and convert it to light weight visual
    /// </summary>
    public void SetTint(Color tint, Color gradient1, Color gradient2, TintType bottleType = TintType.None, bool showNumber = false)
    {
        // Alpha is forced to 1 so a translucent pick never reaches the brush or the item.
        tint.a = 1;
        // Only a bottle type other than None counts as a modification; a plain colour shows the
        // brush stroke instead of the item.
        bool isModified = bottleType != TintType.None;

        this.m_tint = tint;
        m_isModified = isModified;
        // update brush
        if (m_brushStroke != null)
            m_brushStroke.enabled = !isModified;
        if (!isModified)
        {
            if (m_brushStroke != null)
                m_brushStroke.color = tint;
            m_item.gameObject.SetActive(false);
        }
        else
            m_item.Initialize(false, 1, bottleType
                , tint, gradient1, gradient2, showNumber);

        // Runs after both branches, so the item is visible exactly when the slot is modified.
        m_item.gameObject.SetActive(isModified);
        if (m_name != null)
            m_name.enabled = true;
        // Any successful set makes the slot visible again after SetDisabled.
        m_isHidden = false;
    }

    public void SetDisabled()
    {
        if (m_name != null)
            m_name.enabled = false;
        if (m_brushStroke != null)
            m_brushStroke.enabled = false;
        if (m_item != null)
            m_item.gameObject.SetActive(false);
        m_isHidden = true;
    }

    // reset the slot and select it again
    public void OnResetButton()
    {
        ResetSlot();
        // ResetSlot leaves the selection alone, so the toggle is switched back on here.
        isOn = true; // for the client to know again which toggle is chosen.
    }

    public void ResetSlot()
    {
        CustomizationWindow window = GetComponentInParent<CustomizationWindow>();
        // reset this to the original tint
        if (m_brushStroke != null && !m_isHidden)
            SetTint(m_brushStroke.color, m_brushStroke.color, m_brushStroke.color);

        // notify the window that this has been reset
        if (window != null)
            window.OnResetSlot(this);
        // reset internal values
        this.Amount = 0;
    }
}
