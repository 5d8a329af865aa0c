/*
 * Icon for one unlock a fighter gets on promotion. When the fighter does not yet have that unlock
 * type, the icon is marked as new; otherwise it shows a level badge, except for aura, helmet and
 * NONE unlocks, which show no badge.
 */
using UnityEngine;
using UnityEngine.UI;

public class PromoteUnlockInfo : MonoBehaviour
{
    public Image unlockImage;
    public GameObject newText;
    public GameObject levelBadge;
    public Text levelText;

    public FighterManager.UnlockInfo.UnlockEntry UnlockEntry { get; private set; }

    public void Initialize(FighterData _fighterData, FighterManager.UnlockInfo.UnlockEntry _unlockEntry)
    {
        Sprite unlockEntrySprite = null;
        // The entry is stored before SetLevel runs, because SetLevel reads its unlock type.
        UnlockEntry = _unlockEntry;

        bool success;
        unlockEntrySprite = UIFighterUnlockItemComponent.GetActiveSkillSprite(_unlockEntry.unlockType, _fighterData, out success);

        unlockImage.sprite = unlockEntrySprite;
        if (!_fighterData.HasUnlock(_unlockEntry.unlockType, -1))
        {
            SetAsNew(_unlockEntry.value);
        }
        else
        {
            SetLevel(_unlockEntry.value);
        }

    }

    private void SetAsNew(int _level)
    {
        newText.SetActive(true);
        levelBadge.SetActive(false);
    }

    private void SetLevel(int _level)
    {
        newText.SetActive(false);
        // The negated test hides the badge for Aura, Helmet and NONE; every other type shows value
        // + 1, so an entry value of 0 displays "1".
        if ((UnlockEntry.unlockType != UnlockTypes.Aura &&
            UnlockEntry.unlockType != UnlockTypes.Helmet &&
            UnlockEntry.unlockType != UnlockTypes.NONE) == false)
        {
            levelBadge.SetActive(false);
        }
        else
        {
            levelBadge.SetActive(true);
            levelText.text = (_level + 1).ToString();
        }
    }
}
