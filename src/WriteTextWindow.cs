/*
 * Runs a modal text entry. Open fades and scales the window in, sets the title, initial text and
 * character limit, and focuses the field. It also adds an end-of-edit listener that runs the
 * optional validator and writes the result to the field and to every passed Text. The OK button
 * closes the window; Close removes those listeners, hides the window and raises OnWriteNameEnd
 * with the field's final text. OpenForPassword calls Open with an empty initial text, a
 * 90-character limit and no target texts, then switches the field to password input.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class WriteTextWindow : GFFWindow
{
    private const string PASSWORD_TITLE_KEY = "ENTER_PASSWORD";

    public InputField inputText;
    public RebornButton okButton;
    public Text title;
    public Transform contentParent;

    public delegate string TextValidator(string _textToValidate);
    public delegate void OnChangeName(string _newName);

    private Text[] textsToModify;

    public bool IsOpen { get; private set; }

    public event OnChangeName OnWriteNameEnd;

    private CanvasGroup canvasGroup;

    protected override void OnDisable()
    {
        base.OnDisable();
        // Pairs with the subscription that Open adds on each call.
        okButton.OnClickEvent -= HandleOnClickEvent;
    }

    public void Open(string _initialTex, string _titleKey, int _charactersLimit, TextValidator _textValidator, params Text[] _textsToModify)
    {
        base.Open();

        // GFFUIFloat.NextClick is pushed 0.25 s past the current unscaled time, here and again in
        // Close.
        GFFUIFloat.NextClick = Time.unscaledTime + 0.25f;

        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 1.0f;
        canvasGroup.DOFade(0.0f, 0.35f).From();
        contentParent.localScale = Vector3.one;
        contentParent.DOScale(Vector3.one * 0.6f, 0.4f).From();

        inputText.inputType = InputField.InputType.Standard;

        title.text = RebornLocalization.Get(_titleKey);
        title.ArabicFix();

        textsToModify = _textsToModify;
        inputText.text = _initialTex;

        inputText.characterLimit = _charactersLimit;

        inputText.ActivateInputField();

        ColorBlock cb = inputText.colors;
        // Arabic mode sets the field's color multiplier to 0; any other mode keeps it at 1.
        cb.colorMultiplier = (LocalizationManager.getInstance().ItsArabicMode.ItsArabic ? 0 : 1);
        inputText.colors = cb;

        inputText.onEndEdit.AddListener((string newText) =>
        {
            string validattedText = newText;
            // With no validator, the typed text passes through unchanged.
            if (_textValidator != null)
            {
                validattedText = _textValidator(newText);
            }

            // The input field and the target fields get the validator's result.
            inputText.text = validattedText;
            foreach (Text textToModify in textsToModify)
            {
                textToModify.text = validattedText;
                textToModify.ArabicFix();
            }
        });

        okButton.OnClickEvent += HandleOnClickEvent;

        IsOpen = true;
    }

    public void OpenForPassword()
    {
        base.Open();

        Open(string.Empty, PASSWORD_TITLE_KEY, 90, null);
        // Set after Open, because Open resets the input type to Standard.
        inputText.inputType = InputField.InputType.Password;
    }

    private void HandleOnClickEvent(GameObject _source)
    {
        Close();
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close();
        GFFUIFloat.NextClick = Time.unscaledTime + 0.25f;
        // Removing the listeners keeps end-of-edit handlers from piling up across openings.
        inputText.onEndEdit.RemoveAllListeners();
        gameObject.SetActive(false);

        if (OnWriteNameEnd != null)
        {
            OnWriteNameEnd(inputText.text);
        }

        IsOpen = false;
    }
}
