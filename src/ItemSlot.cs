/*
 * Serializable pairing of a slot type with item data; the parameterless and type-only constructors
 * leave itemData null.
 */
using System;
[Serializable]
public class ItemSlot<T> where T:GenericItemData
{
    #region General Data.
    public SlotType type;
    public T itemData;
    #endregion

    public ItemSlot()
    {
    }
    public ItemSlot(SlotType _type)
    {
        type = _type;
    }
    public ItemSlot(SlotType _type, T _itemData)
    {
        type = _type;
        itemData = _itemData;
    }
}
