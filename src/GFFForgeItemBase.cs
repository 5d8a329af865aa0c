/*
 * One selectable slot in a forge item grid. The owning window passes the slot's state to
 * Initialize, which picks a display style and at most one click handler. Clicks on usable items
 * are forwarded to the window's OnSelectedItemClick. Handlers are added on each Initialize and
 * removed in Reset and OnDestroy, so a reused slot must be reset between initializations or its
 * subscriptions pile up.
 */
using UnityEngine;
using UnityEngine.UI;

public class GFFForgeItemBase : GFFItemSlotBase
{

    public RebornButton btn;
    public GameObject notSelectable;
    
    public GameObject forgeError;
    protected GFFForgeItemBaseWindow window;

    public void Initialize(EquipableItemData _item, GFFForgeItemBaseWindow _window, bool canBeForged, bool _isSelectable , bool _isEquiped,bool _isLockedByUser, string _error)
    {
        base.Initialize(_item);

        this.window = _window;

        // notSelectable must carry a Text component; its text and visibility are cleared first
        // because slots are reused.
        Text text = notSelectable.GetComponent<Text>();
        text.text = string.Empty;
        notSelectable.SetActive(false);

        if (!_isSelectable)
        {
            notSelectable.SetActive(true);
            btn.interactable = false;
        }
        if (_isSelectable)
        {
            // An equipped item that can still be forged shows the error text, for example the
            // owner's name, instead of being disabled.
            if (_isEquiped)
            {
               if(canBeForged)
                {
                    notSelectable.SetActive(true);
                    notSelectable.GetComponent<CustomLocalization>().enabled = false;
                    text.text = _error;
                    text.ArabicFix();
                }
            }
        }
                                                        //TEXT//
        if (_isEquiped && _error != null && !canBeForged)//"EQUIPPED"//
        {
            DisableWeapon(_error, Color.white, "EQUIPPED");
            btn.OnClickEvent += OnClickItemEquiped;
        }
        else if ( !canBeForged && !_isLockedByUser)              //"FORGE"//
        {
            // A non-forgeable, unlocked item still receives clicks, which go to the error handler.
            btn.OnClickEvent += this.OnClikItemError;
            DisableWeapon(_error, Color.red, "FORGE");
        }
        else if(_isLockedByUser)
        {
            // Locked items get no click handler at all.
            DisableWeapon("_LOCKEDITEM", Color.white, "LOCKED");
        }
        else
        {
            btn.OnClickEvent += OnClickItem;
           
        }

    }
    protected override void OnEnable(){
        base.OnEnable();
        // Re-applies the locked look whenever the slot reappears while the secondary-item window
        // is open.
        if(Item != null && Item.locked && CityHud.Instance.forgeSecondaryItemWindow.IsOpened)
        {
            DisableWeapon("_LOCKEDITEM", Color.white, "LOCKED");
        }
    }

    public override void Reset()
    {
        base.Reset();
        btn.OnClickEvent -= OnClickItem;
        btn.OnClickEvent -= OnClikItemError;
        btn.OnClickEvent -= OnClickItemEquiped;
    }

    private void OnDestroy()
    {
        btn.OnClickEvent -= OnClickItem;
        btn.OnClickEvent -= OnClikItemError;
        btn.OnClickEvent -= OnClickItemEquiped;
    }

    /// <summary>
    /// Hides the base method. Only "EQUIPPED" and "FORGE" show an extra marker; any other type,
    /// such as "LOCKED", applies just the base styling.
    /// </summary>
    public new void DisableWeapon(string _error, Color _color , string type)
    {
        base.DisableWeapon(_error, _color);

        switch (type)
        {
            case "EQUIPPED":
                notSelectable.SetActive(true);
                break;

            case "FORGE":
                forgeError.SetActive(true);
                break;
        }
    }

    public virtual void OnClickItem(GameObject _source)
    {
        // Locked items are ignored while the secondary-item window is open, matching the style set
        // in OnEnable.
        if(Item.locked && CityHud.Instance.forgeSecondaryItemWindow.IsOpened)
        {
            return;
        }
        window.OnSelectedItemClick(this, Item);
    }
}
