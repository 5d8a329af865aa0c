/*
 * Tint reward asset holding a tint color, two icon gradient colors, a TintType and a use count.
 * Applying it adds the asset to the inventory in GameFSM.gameData with the reward quantity.
 * InventoryItem is the serializable per-tint record of key, uses and type.
 */
using System;
using UnityEngine;

public class TintReward : RewardSO
{
    [Header("Color for apply")]

    [SerializeField] protected Color m_color;
    [SerializeField, HideInInspector] protected float m_h;
    [SerializeField, HideInInspector] protected float m_s;
    [SerializeField, HideInInspector] protected float m_l;

    [Header("Gradient for icon")]

    [SerializeField] protected Color m_colorGradient1;
    [SerializeField] protected Color m_colorGradient2;

    [Header("Type and uses")]

    [SerializeField] protected TintType m_tintType;
    [SerializeField] protected int m_uses = 0;
    public int m_sortingOrder;

    [SerializeField] protected bool m_showInFTUE = true;

    public Color Color { get { return this.m_color; } }

    #region Gradient
    public Color ColorGradient1 { get { return this.m_colorGradient1; } }
    public Color ColorGradient2 { get { return this.m_colorGradient2; } }
    #endregion

    public TintType TintType { get { return this.m_tintType; } }
    /// <summary>
    /// Settable from outside, unlike the other properties.
    /// </summary>
    public int Uses { get { return m_uses; } set { m_uses = value; } }

    public float H { get { return m_h; } }
    public float S { get { return m_s; } }
    public float L { get { return m_l; } }

    public bool ShowInFTUE
    {
        get
        {
            return m_showInFTUE;
        }
    }

    /// <summary>
    /// Can be built from a TintReward's key, Uses and TintType, as a copy of another item, or from
    /// a key with defaults of 1 use and Basic type.
    /// </summary>
    [Serializable]
    public class InventoryItem
    {
        public string key;
        public int uses;
        public TintType tintType;

        public InventoryItem() { }
        public InventoryItem(TintReward tintReward)
        {
            key = tintReward.key;
            uses = tintReward.Uses;
            tintType = tintReward.TintType;
        }

        public InventoryItem(TintReward.InventoryItem item)
        {
            key = item.key;
            uses = item.uses;
            tintType = item.tintType;
        }

        public InventoryItem(String itemKey, int amount = 1, TintType itemType = global::TintType.Basic)
        {
            key = itemKey;
            uses = amount;
            tintType = itemType;
        }
    }

    /// <summary>
    /// The context and _isSavings arguments are not used.
    /// </summary>
    public override void ApplyReward(RewardCollection _reward, string _context, bool _isSavings = false)
    {
        GameFSM.gameData.AddTintToInventory(this, _reward.quantity);
    }

    /// <summary>
    /// String.Empty counts as no error for callers that test with string.IsNullOrEmpty, so a tint
    /// can always be applied.
    /// </summary>
    public override string CanApplyReward(RewardCollection _reward, bool _force = false)
    {
        return String.Empty;
    }

    public override AudioClip GetAudioClip()
    {
        return null;
    }

    /// <summary>
    /// Builds the path from tint type and asset name; type Basic with name Red gives
    /// "TintsScriptable/Basic/Red".
    /// </summary>
    public override string GetResourcesPath()
    {
        return String.Format("TintsScriptable/{0}/{1}", m_tintType, name);
    }

    public override Sprite GetSprite()
    {
        return base.GetSprite();
    }
}
