/*
 * Shows a tutorial dialog with a speaking character. Init hides every character image and text,
 * shows the image whose sprite name matches the given sprite, and writes the localized text for
 * the key into that character's text slot. When the key is empty, the footer is hidden instead.
 * While the panel is enabled, a click on nextButton ends the dialog through tutorialHelper. Awake
 * publishes the panel as Instance.
 */
using Reborn;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPanel : MonoBehaviour
{
    public enum PanelTypes
    {
        CHARACTER_GENERAL, COMBAT_TEXT
    }
    public Text text;
    public Image[] characterImgs;
    public Text[] characterText;

    public RebornButton nextButton;
    public static TutorialPanel Instance { get; private set; }

    public GameObject footer;

    /// <summary>
    /// Keeps its value between calls, so when no sprite matches, the text goes to the previously
    /// used character, or to slot 0 at first.
    /// </summary>
    private int characterIndex;

    public void Init(string _key,  Sprite _charSprite = null)
    {
        for (int i = 0; i < characterImgs.Length; i++)
        {
            characterImgs[i].gameObject.SetActive(false);
        }
        // characterText is indexed in parallel with characterImgs, so it must be at least as long.
        for (int i = 0; i < characterImgs.Length; i++)
        {
            characterText[i].gameObject.SetActive(false);
        }
        bool charExists = false;
        for (int i = 0; i < characterImgs.Length; i++)
        {
            // Sprites are matched by name, and the first match wins.
            if (_charSprite != null && characterImgs[i].sprite.name == _charSprite.name)
            {
                characterImgs[i].gameObject.SetActive(true);
                charExists = true;
                characterIndex = i;
                break;
            }
        }

        if (!string.IsNullOrEmpty(_key))
        {
            if(footer != null)
            {
                footer.gameObject.SetActive(true);
            }
            if (characterText[characterIndex] != null)
            {
                characterText[characterIndex].gameObject.SetActive(true);
                // The text is looked up through RebornLocalization from the key, not shown as
                // given.
                characterText[characterIndex].text = RebornLocalization.Get(_key);
                characterText[characterIndex].ArabicFix();
            }
        }
        else
        {
            if(footer != null)
            {
                footer.gameObject.SetActive(false);
            }
            if (text != null)
            {
                characterText[characterIndex].gameObject.SetActive(false);
            }

        }

        if (!charExists && _charSprite != null)
        {
        }
    }

    private void Awake()
    {
        Instance = this;
        for (int i = 0; i < characterImgs.Length; i++)
        {
            characterImgs[i].gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        if (nextButton != null)
        {
            // Subscribing in OnEnable and unsubscribing in OnDisable means only a visible panel
            // ends dialogs, and reenabling the panel does not add a second handler.
            nextButton.OnClickEvent += EndDialog;
        }
    }

    private void OnDisable()
    {
        if (nextButton != null)
        {
            nextButton.OnClickEvent -= EndDialog;
        }
    }

    void EndDialog(GameObject _source)
    {
        GameFSM.tutorialHelper.EndTutorialDialog();
    }

}
