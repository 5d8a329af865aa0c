/*
 * One selectable fighter card in the dummy battle developer window. Initialize shows the fighter's
 * thumbnail and name and attaches a click handler. The handler toggles the selection and recolors
 * the background, but up to three cards can be selected across all active cards.
 * DummyBattleDevelopmentWindow later reads the selected flag and the fighter from each card to
 * build the match.
 */
using UnityEngine;
using UnityEngine.UI;

public class DummyBattleDevelopmentFighterInfo : MonoBehaviour
{
    public Thumbnail thumbnail;
    public Text nameText;
    public Text levelAndRank;
    public Button selectableButton;
    public Image background;

    public FighterData fighter;
    public bool selected;

    public void Initialize(FighterData _fighter)
    {
        this.fighter = _fighter;

        // The fighter is created with its stats, visual and city prefabs. The result is used only
        // as the subject of the thumbnail snapshot.
        var prefab = FighterManager.Instance.InstantiateFighter(_fighter, true, null, new FIGHTER_PREFABS[] { FIGHTER_PREFABS.STATS, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY });

        this.thumbnail.TakeSnapshot(_fighter.id, prefab, "FIGHTER_WINDOW_3D", true);

        // Only hero names go through localization; other fighter names are shown as stored.
        if (_fighter.type != FighterTypes.HERO)
        {
            nameText.text = _fighter.name;
        }
        else
        {
            nameText.text = RebornLocalization.Get(_fighter.name);
        }

        RebornLocalizationExt.ArabicFix(nameText);

        this.selectableButton.onClick.AddListener( () =>
        {
            // Deselecting is always allowed. Selecting is allowed only while fewer than three
            // cards are selected.
            if (this.selected || (!this.selected && CanBeSelected()))
            {
                this.selected = !this.selected;
                this.Refresh();
            }
            else
            {
                ErrorMessageManager.Instance.ShowError("MAX QUANTITY OF FIGHTERS REACHED", true);
            }
        });
    }

    private void Refresh()
    {
        if (selected)
        {
            background.color = Color.yellow;
        }
        else
        {
            background.color = Color.gray;
        }
    }

    /// <summary>
    /// Counts selected cards in the whole scene, not just within one window. FindObjectsOfType
    /// returns only active objects.
    /// </summary>
    private bool CanBeSelected()
    {
        var numberOfSelected = 0;
        var dummyFighterInfos = FindObjectsOfType<DummyBattleDevelopmentFighterInfo>();
        foreach (var fighterInfo in dummyFighterInfos)
        {
            if (fighterInfo.selected)
            {
                numberOfSelected++;
            }
        }

        // With 2 selected this returns true, so a third can be picked. With 3 selected it returns
        // false, and the error message is shown instead.
        return numberOfSelected < 3;
    }
}
