/*
 * Shows a row of skill cards cloned from a template, lets the player pick one, plays a pick
 * animation and then reports the choice through a callback. Open clones originalSkillInfo once per
 * skill into skillInfoCopies and wires each clone's button. The first click sets skillSelected, so
 * later clicks are ignored, and starts SkillSelectedAnimation. When that sequence ends it calls
 * the callback with the skill and the stored skillLevel, then Close destroys the clones and
 * empties the list. OpenForPreview reuses Open with no callback or anchor, hides the select
 * buttons and shows the preview objects, whose close button closes the window.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SkillSelectionWindow : GFFWindow
{
    private const string SKILL_REVEAL_TITLE_KEY = "REVEALED_SKILLS_WINDOW_TITLE";

    public SkillInfo originalSkillInfo;
    public AudioClip skillSelectedSound;
    public AudioClip openWindowSound;

    public CustomLocalization title;
    public Transform contentParent;

    [SerializeField] private RebornButton m_previewModeCloseButton;
    [SerializeField] private GameObject[] m_gameObjectsToEnableInPreview;
    [SerializeField] private GameObject m_previewUserIsVIP;

    public bool IsOpen { get; private set; }

    private int skillLevel;

    private List<SkillInfo> skillInfoCopies = new List<SkillInfo>();

    private CanvasGroup canvasGroup;

    private Transform targetSkillAnchor;

    private bool skillSelected;

    protected override void OnEnable()
    {
        base.OnEnable();

        // Subscribed on enable and removed on disable, so the preview close handler is attached
        // once per enabled period.
        m_previewModeCloseButton.OnClickEvent += PreviewButtonClicked;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        m_previewModeCloseButton.OnClickEvent -= PreviewButtonClicked;
    }
    public void Open(FighterData _fighter, int _skilllLevel, Action<SkillScriptableObject, int> _selectCallback, Transform _targetSkillAnchor, params SkillScriptableObject[] _skills)
    {
        base.Open();
        gameObject.SetActive(true);
        IsOpen = true;
        skillLevel = _skilllLevel;
        targetSkillAnchor = _targetSkillAnchor;
        skillSelected = false;

        TogglePreviewButtons(false);

        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 1.0f;
        // From() starts alpha at 0 and tweens it up to the 1 set just before, over 0.35 s. The
        // content scale likewise grows from 0.6 to 1 over 0.4 s.
        canvasGroup.DOFade(0.0f, 0.35f).From();
        contentParent.localScale = Vector3.one;
        contentParent.DOScale(Vector3.one * 0.6f, 0.4f).From();

        SoundManager.Instance.Play2DSound(openWindowSound, SoundManager.SoundMangerAudiomixers.MENU);

        // The template is active while cloning so each clone starts active. It is hidden after the
        // loop so only the clones show.
        originalSkillInfo.gameObject.SetActive(true);
        for (int i = 0; i < _skills.Length; ++i)
        {
            SkillScriptableObject skill = _skills[i];
            SkillInfo newCopy = Instantiate(originalSkillInfo);
            newCopy.transform.SetParent(originalSkillInfo.transform.parent, false);
            newCopy.Initialize(skill, _skilllLevel);
            // newCopy is declared inside the loop, so each handler animates its own card.
            newCopy.selectButton.OnClickEvent += (_button) => {
                if (skillSelected) { return; }
                skillSelected = true;
                SkillSelectedAnimation(newCopy, _selectCallback);
                SoundManager.Instance.Play2DSound(skillSelectedSound, SoundManager.SoundMangerAudiomixers.NEURON);
            };
            skillInfoCopies.Add(newCopy);
        }

        // The first skill's type picks the title, so _skills must hold at least one entry.
        ActiveSkillSO isActiveSkill = _skills[0] as ActiveSkillSO;

        if (isActiveSkill != null)
        {
            title.SetKey("_SELECT_SKILL_ACTIVE");
        }
        else
        {
            title.SetKey("_SELECT_SKILL_PASSIVE");
        }

        originalSkillInfo.gameObject.SetActive(false);
    }

    public void OpenForPreview(FighterData _fighter, int _skilllLevel, params SkillScriptableObject[] _skills)
    {
        Open(_fighter, _skilllLevel, null, null, _skills);

        for (int i = 0; i < skillInfoCopies.Count; i++)
        {
            skillInfoCopies[i].selectButton.gameObject.SetActive(false);
        }

        TogglePreviewButtons(true);

        // m_previewUserIsVIP is hidden when GetImVIP returns false.
        if (!GameFSM.gameData.GetImVIP())
        {
            m_previewUserIsVIP.gameObject.SetActive(false);
        }

        // Replaces the active or passive title that Open set.
        title.SetKey(SKILL_REVEAL_TITLE_KEY);
    }

    private void SkillSelectedAnimation(SkillInfo _selectedSkillInfo, Action<SkillScriptableObject, int> _selectCallback)
    {
        _selectedSkillInfo.selectButton.gameObject.SetActive(false);
        Sequence actions = DOTween.Sequence();
        for (int i = 0; i < skillInfoCopies.Count; i++)
        {
            SkillInfo skillInfo = skillInfoCopies[i];
            if (skillInfo != _selectedSkillInfo)
            {
                // Joined tweens run together, so every other card fades out over the same 0.25 s.
                Tweener hideAction = skillInfo.GetComponent<CanvasGroup>().DOFade(0.0f, 0.25f);
                actions.Join(hideAction);
            }
        }

        actions.AppendCallback(() =>
        {
            
        });

        Tweener moveToTopAction = _selectedSkillInfo.transform.DOLocalMove(Vector3.zero, 0.3f);
        actions.Append(moveToTopAction);

        Image selectedImageSkillCopy = null;
        if (targetSkillAnchor != null)
        {
            selectedImageSkillCopy = Instantiate(_selectedSkillInfo.skillImage);
            selectedImageSkillCopy.transform.SetParent(contentParent.parent, false);
            selectedImageSkillCopy.transform.SetAsLastSibling();
            selectedImageSkillCopy.transform.position = _selectedSkillInfo.transform.position;

            // The floating icon copy gets its own canvas, drawn one sorting order above the
            // window. It also gets a CanvasGroup that ignores parent groups, so the window's fade
            // does not fade the copy.
            Canvas skillCanvas = selectedImageSkillCopy.gameObject.AddComponent<Canvas>();
            skillCanvas.overrideSorting = true;
            skillCanvas.sortingLayerID = GetComponent<Canvas>().sortingLayerID;
            skillCanvas.sortingOrder = GetComponent<Canvas>().sortingOrder + 1;

            CanvasGroup skillCanvasGroup = skillCanvas.gameObject.AddComponent<CanvasGroup>();
            skillCanvasGroup.ignoreParentGroups = true;

            selectedImageSkillCopy.gameObject.SetActive(false);
            // The copy stays hidden until the chosen card starts fading, then appears exactly over
            // the card's icon.
            Tweener newIconAppear = _selectedSkillInfo.GetComponent<CanvasGroup>().DOFade(0.0f, 0.25f);
            newIconAppear.OnStart(() =>
            {
                selectedImageSkillCopy.gameObject.SetActive(true);
                selectedImageSkillCopy.transform.position = _selectedSkillInfo.skillImage.transform.position;
            });
            actions.Append(newIconAppear);

            Tweener backgroundAppear = canvasGroup.DOFade(0.0f, 0.3f);
            // After the window has faded, the copy moves under the window's parent so it stays
            // visible once Close deactivates the window.
            backgroundAppear.OnComplete(() =>
            {
                selectedImageSkillCopy.transform.SetParent(transform.parent, false);
                selectedImageSkillCopy.transform.SetAsLastSibling();
            });
            actions.Append(backgroundAppear);

            // Move and resize are joined: the copy flies to the anchor while shrinking to half
            // size over 0.3 s. With an anchor the whole sequence takes 0.25 + 0.3 + 0.25 + 0.3 +
            // 0.3 = 1.4 s.
            Tweener moveToOwn = selectedImageSkillCopy.transform.DOMove(targetSkillAnchor.transform.position, 0.3f);
            actions.Append(moveToOwn);

            Tweener resize = selectedImageSkillCopy.transform.DOScale(0.5f, 0.3f);
            actions.Join(resize);

        }
        else
        {
            Tweener disapear = canvasGroup.DOFade(0.0f, 0.3f);
            actions.Append(disapear);
        }

        actions.Play();
        // Runs once the full sequence ends. It reports the skill, fades the floating copy over
        // 0.15 s before destroying it, and closes the window.
        actions.OnComplete(() =>
        {
            _selectCallback(_selectedSkillInfo.Skill, skillLevel);
            if (selectedImageSkillCopy != null)
            {
                Tweener backToHoldAnchor = selectedImageSkillCopy.DOFade(0.0f, 0.15f);
                backToHoldAnchor.OnComplete(() =>
                {
                    Destroy(selectedImageSkillCopy.gameObject);
                });
            }
            Close();
        });
    }

    public void Close()
    {
        base.Close(true);
        gameObject.SetActive(false);
        IsOpen = false;

        foreach (SkillInfo skillInfo in skillInfoCopies)
        {
            Destroy(skillInfo.gameObject);
        }

        skillInfoCopies.Clear();
    }

    private void PreviewButtonClicked(GameObject _source)
    {
        Close();
    }

    /// <summary>
    /// Sets every preview object to the given state; Open turns them off and OpenForPreview turns
    /// them on.
    /// </summary>
    private void TogglePreviewButtons(bool toggle)
    {
        for (int i = 0; i < m_gameObjectsToEnableInPreview.Length; i++)
        {
            GameObject gameObjectToEnable = m_gameObjectsToEnableInPreview[i];
            gameObjectToEnable.SetActive(toggle);
        }
    }
}
