/*
 * A placeholder grid slot with a lock image and an unlock-level label. Initialize sets the label
 * text and shows or hides both elements by the lock flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class GFFEmptySlot : GFFSlotUI
{
    public Image lockImg;
    public Text unlockAtLvlTxt;
    public bool isLocked = false;

    public void Initialize(bool isLocked, string _text)
    {
        LockStatus(isLocked);
        unlockAtLvlTxt.text = _text;
    }

    public void LockStatus(bool _status)
    {
        lockImg.gameObject.SetActive(_status);
        unlockAtLvlTxt.gameObject.SetActive(_status);
    }
}
