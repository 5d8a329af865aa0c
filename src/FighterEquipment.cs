/*
 * Attaches equipment items to a character's anchor transforms and keeps a map from each slot to
 * the item in it. Only the head, left-weapon and right-weapon slots have anchors, and equipping
 * any other slot destroys the item. Equipping first clears the anchor and the slot entry, then
 * parents the item with a reset transform. Armor levels switch groups of prefab objects on or off.
 * The map also serves weapon lookup, visibility toggling and bulk removal.
 */
using UnityEngine;
using System.Collections.Generic;


public class FighterEquipment : MonoBehaviour {

    #region INTERNAL CLASSES

    [System.Serializable]
    public class ArmorConfigLvl {
        public List<GameObject> objectsToActivate;
        public List<GameObject> objectsToDeactivate;
        /// <summary>
        /// True activates the first list and deactivates the second; false reverses both.
        /// </summary>
        public void Set(bool _active) {
            for (int i = 0; i < objectsToActivate.Count; i++) {
                objectsToActivate[i].SetActive(_active);
            }

            for (int i = 0; i < objectsToDeactivate.Count; i++) {
                objectsToDeactivate[i].SetActive(!_active);
            }
        }

        [HideInInspector]
        public string index;
    }

    #endregion


    #region PUBLIC FIELDS

    public Transform helmetAnchor;
    public Transform leftArmAnchor;
    public Transform rightArmAnchor;
    public EquipableItemPrefab debugWepon;
    public Weapon manualAssignedWeapon;
    public ArmorConfigLvl[] armorLevels;
    public float weaponSizeScaler = 1.0f;
    public ParticleSystem auraParticles;


    #endregion

    #region PRIVATE FIELDS
    [SerializeField]
    private Transform[] m_specialCharacterWeaponAnchors;
    /// <summary>
    /// RemoveItem keeps a key and sets its value to null, so readers must check values for null.
    /// </summary>
    protected Dictionary<SlotType, EquipableItem> slots = new Dictionary<SlotType, EquipableItem>();
    private ParticleSystem particlesInstance;
    private bool isInitiliazed = false;
    #endregion

    #region MONOBEHAVIOUR
    /// <summary>
    /// A debug weapon set in the inspector is created from its info path and equipped at startup.
    /// </summary>
    private void Awake() {
        if (debugWepon != null) {
            EquipableItemData itemData = new EquipableItemData(debugWepon.infoPrefabPath);
            EquipableItem item = GFFEquipableItemManager.Instance.CreateItem(itemData, string.Empty);
            EquipItem(item);
        }

    }

    #endregion


    #region PUBLIC METHODS

    /// <summary>
    /// Armor is applied before items, and each item goes to the slot named in its own equipment
    /// info.
    /// </summary>
    public void EquipItems(int _armorLevel, bool _combineMesh, bool _isEditor, params EquipableItem[] _items) {
        SetArmor(_armorLevel);
        for (int i = 0; i < _items.Length; i++) {
            EquipableItem item = _items[i];
            EquipItem(item, _isEditor);
        }
    }

    public void EquipItem(EquipableItem _item, bool _isEditor = false) {

        if (_item == null) {
            return;
        }

        SlotType slotType = _item.itemPrefab.equipmentInfo.slotType;
        EquipItem(_item, slotType, _isEditor);
    }

    public void EquipItem(EquipableItem _item, SlotType _slotType, bool _isEditor = false) {
        Transform itemAnchor = GetItemAnchor(_slotType);
        // An item whose slot has no anchor is destroyed rather than left unparented.
        if (itemAnchor == null || _item == null) {
            if (_item != null) {
                Destroy(_item.gameObject);
            }
            return;
        }

        // Clearing first destroys whatever the anchor holds, so the new item becomes its only
        // child.
        RemoveItem(_slotType);

        if (!slots.ContainsKey(_slotType)) {
            slots.Add(_slotType, null);
        }

        // In editor mode a new item is created from the passed item's info path, and the new item
        // is the one stored and parented.
        if (_isEditor) {
            EquipableItemData itemData = new EquipableItemData(_item.itemPrefab.infoPrefabPath);
            _item = GFFEquipableItemManager.Instance.CreateItem(itemData, string.Empty);
        }
        slots[_slotType] = _item;

        _item.gameObject.transform.MoveToLayer(itemAnchor.gameObject.layer);
        _item.transform.SetParent(itemAnchor, false);
        _item.transform.localPosition = Vector3.zero;
        _item.transform.localRotation = Quaternion.identity;
        _item.transform.localScale = Vector3.one;
        // Example: with weaponSizeScaler 1.5 a weapon ends at scale 1.5 on each axis, while a
        // helmet stays at 1.
        if (_slotType == SlotType.LeftWeapon || _slotType == SlotType.RightWeapon) {
            _item.transform.localScale *= weaponSizeScaler;
        }
    }

    public void InitParticles() {
        // The aura prefab must carry a HipFollower component, whose Init runs after parenting.
        particlesInstance = Instantiate(auraParticles);
        particlesInstance.transform.SetParent(this.transform);
        particlesInstance.GetComponent<HipFollower>().Init();
    }

    public void StopParticles() {
        if (particlesInstance != null) {
            particlesInstance.Stop();
        }
    }

    public EquipableItem GetItem(SlotType _slotType) {
        if (slots.ContainsKey(_slotType)) {
            return slots[_slotType];
        }
        return null;
    }

    public void RemoveItem(SlotType _slot) {
        Transform anchor = GetItemAnchor(_slot);
        if (anchor != null) {
            // Every child of the anchor is destroyed, including objects not recorded in slots.
            foreach (Transform child in anchor) {
                DestroyImmediate(child.gameObject);
            }
        }
        if (slots.ContainsKey(_slot)) {
            slots[_slot] = null;
        }
    }

    public Weapon GetWeapon() {
        Weapon result = null;
        EquipableItem weaponItem = GetItem(SlotType.RightWeapon);
        if (weaponItem != null) {
            // If the right-weapon item has no Weapon component, this returns null and does not
            // fall back to the manual weapon.
            result = weaponItem.GetComponent<Weapon>();
        } else {
            result = manualAssignedWeapon;
        }
        return result;
    }

    public void RemoveAll() {
        // Keys are copied first because RemoveItem writes to the dictionary, and writing to it
        // during its own enumeration would break the loop.
        foreach (SlotType key in new List<SlotType>(slots.Keys)) {
            RemoveItem(key);
        }
    }

    public Transform GetItemAnchor(SlotType _slot) {
        switch (_slot) {
            case SlotType.Head:
                return helmetAnchor;
            case SlotType.LeftWeapon:
                return leftArmAnchor;
            case SlotType.RightWeapon:
                return rightArmAnchor;
            default:
                return null;
        }
    }

    public void SetArmor(int _armorLevel) {
        // Turns on only the given level's configuration; _armorLevel must be a valid index into
        // armorLevels.
        armorLevels[_armorLevel].Set(true);
    }



    public void ToggleEquipableItems(bool _option) {
        foreach (KeyValuePair<SlotType, EquipableItem> kvPair in slots) {
            // Entries can hold null values, which this loop skips.
            if (kvPair.Value != null) {
                kvPair.Value.gameObject.SetActive(_option);
            }
        }
    }


    public Transform GetSpecialCharacterItemAnchor(int index = 0) {
        Transform transform = null;
        // Returns null when no anchors are assigned or the index is past the end.
        if (m_specialCharacterWeaponAnchors != null && index < m_specialCharacterWeaponAnchors.Length) {
            transform = m_specialCharacterWeaponAnchors[index];
        }

        return transform;
    }
    #endregion
}
