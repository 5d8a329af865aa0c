/*
 * A combat UI button for one active skill that shows its point cost, greys out when the player
 * lacks points or the fighter is stunned or killed, and toggles a selected highlight on click.
 * Initialize binds it to a fighter and subscribes it to CombatManager, skill-manager, fighter and
 * click events, and OnDisable removes the same handlers. Every instance also listens to the static
 * OnSkillStatusChanged event, so selecting one button raises the event and every other instance
 * unselects itself silently. RefreshSkillPoints, the stun handlers and FighterKilled all go
 * through Toggle, which decides the enabled state and swaps the image materials.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG;
using DG.Tweening;
using UnityEngine.UI;

public class SkillCombatInfo : MonoBehaviour
{
    public delegate void SkillClickedHandler(SkillCombatInfo _skillInfo, SkillScriptableObject _activeSkill, bool _selected);
    /// <summary>
    /// Static, so it is shared by every instance; it links the buttons so only one stays selected,
    /// and the exit handler clears it for all of them at once.
    /// </summary>
    public static event SkillClickedHandler OnSkillStatusChanged;

    // Object references
    public Text skillPoints;
    public Image skillIcon;
    public GameObject backgroundSelected;

    public AudioClip noEnoughPointsSound;
    public AudioClip skillAvailableSound;

    public RebornButton rebornButton;
    /// <summary>
    /// Awake saves the material of element 0 only, and SetColor restores that one material to every
    /// image, so the array must not be empty.
    /// </summary>
    public Image[] imagesToChangeToBlackAndWhite;
    public Material disabledMaterial;

    /// <summary>
    /// Condition handlers compare each added or removed condition against this one to detect a
    /// stun.
    /// </summary>
    public DamageCondition stunDamageCondition;

    public GameObject keyBoardIcon;
    public Text keyboardKey;

    // Properties
    public ActiveSkillSO Skill { get; private set; }
    public AbstractFighter Fighter { get; private set; }
    public List<FighterTypes> FighterTypes { get; private set; }

    // Variables
    private bool toggled = true;
    /// <summary>
    /// Set by FighterKilled; while true, Toggle refuses to turn the button back on.
    /// </summary>
    private bool disabled = false;
    /// <summary>
    /// Stays false until the end of Initialize, so the toggling done during setup plays no
    /// "available" sound.
    /// </summary>
    private bool initialized = false; 
    private bool selected = false;
    private Material originalMaterial;
    /// <summary>
    /// True while the stun condition is on the fighter; it blocks Toggle(true) and chooses the stun
    /// error message on click.
    /// </summary>
    private bool conditionActive = false;

    /// <summary>
    /// One tween per entry of imagesToChangeToBlackAndWhite, matched by index, so StopAll can kill
    /// them.
    /// </summary>
    private Tween[] colorTweensWhenKilled;

    // Functions
    void Awake()
    {
        FighterTypes = new List<FighterTypes>();
        originalMaterial = imagesToChangeToBlackAndWhite[0].material;
        keyBoardIcon.SetActive(false);
        colorTweensWhenKilled = new Tween[imagesToChangeToBlackAndWhite.Length];
    }

    void OnDisable()
    {
        if (CombatManager.Instance != null)
        {
            CombatManager.Instance.skillPointsManagerPlayer.OnPointsModified -= HandleOnPointsModified;
            CombatManager.Instance.SkillsManager.OnSkillApplied -= HandleOnSkillApplied;
            CombatManager.Instance.SkillsManager.OnSkillCancelled -= HandleOnSkillCancelled;
            CombatManager.Instance.OnAutoModeModified -= CombatManager_Instance_OnAutoModeModified;
            CombatManager.Instance.OnLastDeathState -= CombatManager_Instance_OnLastDeathState;
            CombatManager.Instance.OnExit -= CombatManager_Instance_OnExit;
            OnSkillStatusChanged -= HandleOnSkillStatusChanged;

            if (Fighter != null)
            {
                Fighter.MyLifeModule.OnKill -= HandleOnKill;
                Fighter.OnConditionAdded -= HandleOnConditionAdded;
                Fighter.OnConditionRemoved -= HandleOnConditionRemoved;
            }
        }

        rebornButton.OnClickEvent -= HandleOnClickEvent;
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// The fighter branch registers the fighter type, subscribes to kill and condition events,
    /// shows the final cost and sets the enabled state from the current points. Without a fighter,
    /// only the icon is shown, and RefreshSkillPoints returns early, so the button stays enabled.
    /// </summary>
    public void Initialize(ActiveSkillSO _skill, AbstractFighter _fighter = null)
    {
        // Update the skill points for the first time, if there is attached a fighter
        Skill = _skill;
        int level = 0;

        if (_fighter != null)
        {
            Fighter = _fighter;
            RegisterType(Fighter.type);

            Fighter.MyLifeModule.OnKill += HandleOnKill;
            Fighter.OnConditionAdded += HandleOnConditionAdded;
            Fighter.OnConditionRemoved += HandleOnConditionRemoved;

            int finalCost = CombatManager.Instance.SkillsManager.GetSkillFinalCost(Fighter, _skill);
            skillPoints.text = finalCost.ToString();
            skillIcon.sprite = Skill.spriteIcon;

            // Without fighter data, the tooltip level stays 0.
            if (Fighter.HasData())
            {
                // Calculate current skill level for tooltip
                level = Fighter.Data.GetSkillLevel(_skill.ID(), false, false);
            }

            int currentPoints = CombatManager.Instance.skillPointsManagerPlayer.SkillPoints;
            // initialized is still false here, so becoming enabled now is silent.
            RefreshSkillPoints(currentPoints);
        }
        else
        {
            // It is a "stun/snare" skill
            skillIcon.sprite = Skill.spriteIcon;
            skillPoints.gameObject.SetActive(false);
        }

        // Subscribe to events
        CombatManager.Instance.skillPointsManagerPlayer.OnPointsModified += HandleOnPointsModified;
        CombatManager.Instance.SkillsManager.OnSkillApplied += HandleOnSkillApplied;
        CombatManager.Instance.SkillsManager.OnSkillCancelled += HandleOnSkillCancelled;
        CombatManager.Instance.OnAutoModeModified += CombatManager_Instance_OnAutoModeModified;
        CombatManager.Instance.OnLastDeathState += CombatManager_Instance_OnLastDeathState;
        CombatManager.Instance.OnExit += CombatManager_Instance_OnExit;
        rebornButton.OnClickEvent += HandleOnClickEvent;
        OnSkillStatusChanged += HandleOnSkillStatusChanged;
       
        // Set the tooltip data
        GetComponent<SkillTooltipButton>().Initialize(_skill, level);

        // Set last so that every Toggle call above counts as setup.
        initialized = true;
    }

    /// <summary>
    /// Special initialization for preview skills of combat start screen
    /// </summary>
    public void Initialize(AbstractFighter _fighter)
    {
        skillPoints.transform.parent.gameObject.SetActive(false);
        initialized = true;
    }

    /// <summary>
    /// Ignores duplicates, so each fighter type appears at most once.
    /// </summary>
    public void RegisterType(FighterTypes _type)
    {
        if (!FighterTypes.Contains(_type))
        {
            FighterTypes.Add(_type);
        }
    }
    
    private void HandleOnPointsModified(int _newQuantity, int _oldQuantity, bool _silently)
    {
        RefreshSkillPoints(_newQuantity);
    }

    private void HandleOnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _duplicated, bool _interrupted, bool _inmediate)
    {
        // Only actions whose executer is the player clear the selection.
        if (_skill == Skill && _action.Executer.IsPlayer)
        {
            SetAsUnselected();

            // Update the skill points cost
            UpdateSkillCosts(Skill);
        }
    }

    private void UpdateSkillCosts(SkillScriptableObject _skill)
    {
        int finalCost = CombatManager.Instance.SkillsManager.GetSkillFinalCost(Fighter, Skill);
        skillPoints.text = finalCost.ToString();
    }

    private void HandleOnSkillCancelled(SkillScriptableObject _skill, ActionController _action)
    {
        if (_skill == Skill && _action.Executer.IsPlayer)
        {
            SetAsUnselected();
        }
    }

    /// <summary>
    /// On a disabled button, the error is chosen in this order: stunned, then fighter dead, then
    /// not enough points. For example, a stunned dead fighter gets the stun message. On an enabled
    /// button, a click flips the selection.
    /// </summary>
    private void HandleOnClickEvent(GameObject _source)
    {
        if (!toggled)
        {
            if (conditionActive)
            {
                ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("CANT_USE_SKILL_STUNED_ERROR"), true);
            }
            else
            {
                if (Fighter.IsDead())
                {
                    ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("FIGHTER_DEAD_SKILL_ERROR"), true);
                }
                else
                {
                    ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("NOT_ENOUGH_SKILL_POINTS_ERROR"), true);
                }
            }
        }
        else
        {
            if (!selected)
            {
                SetAsSelected();
            }
            else
            {
                SetAsUnselected();
            }
        }        
    }

    private void HandleOnKill(GameObject _who)
    {
        FighterKilled(true);
    }

    /// <summary>
    /// Each instance also receives its own event, so it ignores itself. The others unselect
    /// silently so they do not raise the event again in turn.
    /// </summary>
    private void HandleOnSkillStatusChanged(SkillCombatInfo _skillInfo, SkillScriptableObject _activeSkill, bool _selected)
    {
        if (_skillInfo != this)
        {
            SetAsUnselected(_silently: true);
        }
    }

    private void HandleOnConditionAdded(ConditionController _condition, int _quantity)
    {
        // conditionActive is set before Toggle(false), so no later points refresh can re-enable
        // the button while the stun lasts.
        if (_condition.damageModifierValuePair.damageCondition == stunDamageCondition)
        {
            conditionActive = true;
            Toggle(false);
                        
            if (selected)
            {
                SetAsUnselected();
            }
        }
    }  

    private void HandleOnConditionRemoved(ConditionController _condition, int _quantity)
    {
        if (_condition.damageModifierValuePair.damageCondition == stunDamageCondition)
        {
            // Only a remaining quantity of 0 lifts the stun. The button is then re-evaluated
            // against the current points, and it comes back only if the cost is affordable and the
            // fighter was not killed.
            if (_quantity == 0)
            {
                conditionActive = false;
                HandleOnPointsModified
                    (CombatManager.Instance.skillPointsManagerPlayer.SkillPoints,
                    CombatManager.Instance.skillPointsManagerPlayer.SkillPoints,
                    false);
            }
        }
    }

    private void CombatManager_Instance_OnAutoModeModified(bool _enabled)
    {
        // Switching auto mode on drops any manual selection.
        if (_enabled && selected)
        {
            SetAsUnselected();
        }
    }

    private void CombatManager_Instance_OnLastDeathState(bool _gameOver, bool _surrender, bool _thereAreMoreRounds)
    {
        if (selected)
        {
            SetAsUnselected();
        }
    }

    void CombatManager_Instance_OnExit(CombatManager.EXIT_REASON _reason)
    { 
        // Removes every subscriber of the static event, including the other buttons' handlers.
        SkillCombatInfo.OnSkillStatusChanged = null;
    }

    private void Toggle(bool _toggle)
    {
        // If same status or the fighter is disabled, do nothing
        if (toggled == _toggle || (_toggle && disabled) || (_toggle && conditionActive))
        {
            return;
        }

        toggled = _toggle;
        SetColor();
        
        // Ignore initialization
        if(_toggle && initialized)
        {
            // The sound plays only when the button becomes enabled after Initialize has finished.
            SoundManager.Instance.Play2DSound(skillAvailableSound, SoundManager.SoundMangerAudiomixers.SoundFx);
        }
    }

    // Sets the correct button color
    private void SetColor()
    {
        foreach (Image img in imagesToChangeToBlackAndWhite)
        {
            if (!toggled)
            {
                img.material = disabledMaterial;
            }
            else
            {
                img.material = originalMaterial;
            }
        }
    }

    private void SetAsSelected()
    {
        selected = true;

        // Raising the event makes every other instance unselect silently.
        if (OnSkillStatusChanged != null)
        {
            OnSkillStatusChanged(this, Skill, true);
        }

        backgroundSelected.gameObject.SetActive(true);
    }

    private void SetAsUnselected(bool _silently = false)
    {
        selected = false;

        // Silent calls come from other buttons' selections and skip the event to avoid a chain of
        // notifications.
        if (!_silently && OnSkillStatusChanged != null)
        {
            OnSkillStatusChanged(this, Skill, false);
        }

        backgroundSelected.gameObject.SetActive(false);
    }

    public bool CanExecute(AbstractFighter _fighter)
    {
        // A reference comparison; on a button with no fighter, it is true only for a null
        // argument.
        return _fighter == Fighter;
    }

    private void FighterKilled(bool _disable)
    {
        // disabled is set right away, so Toggle(true) is blocked even while the red flash is still
        // playing.
        SetAsUnselected();
        disabled = _disable;

        for (int i = 0; i < imagesToChangeToBlackAndWhite.Length; i++)
        {
            Image img = imagesToChangeToBlackAndWhite[i];
            // Each image goes to red and back over 0.15 s each way, 0.3 s in total. Toggle(false)
            // runs on completion only when _disable is true.
            colorTweensWhenKilled[i] = img.DOColor(Color.red, 0.15f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
            {
                if (_disable) Toggle(false);
            });
        }
        
    }

    /// <summary>
    /// Kill without completion does not fire OnComplete in DOTween, so a flash that is stopped here
    /// never runs its Toggle(false).
    /// </summary>
    public void StopAll()
    {
        for (int i = 0; i < colorTweensWhenKilled.Length; i++)
        {
            Tween tween = colorTweensWhenKilled[i];
            if (tween != null) tween.Kill();
        }        
    }

    /// <summary>
    /// Gives "&lt;fighter id&gt;_&lt;skill id&gt;", or "Generic_&lt;skill id&gt;" when there is no
    /// fighter.
    /// </summary>
    public string GetId()
    {
        if (Fighter != null)
        {
            return string.Format("{0}_{1}", Fighter.GetFighterId(), Skill.ID());
        }
        else
        {
            return string.Format("{0}_{1}", "Generic", Skill.ID());
        }
    }

    /// <summary>
    /// The button is enabled when the points are at least the cost. For example, with a cost of 3,
    /// 2 points turn it off and 3 points turn it on.
    /// </summary>
    private void RefreshSkillPoints(int _newQuantity)
    {
        if (Fighter == null)
        {
            return;
        }

        int skillPointsNeeded = CombatManager.Instance.SkillsManager.GetSkillFinalCost(Fighter, Skill);

        if (skillPointsNeeded > _newQuantity)
        {
            Toggle(false);
        }
        else
        {
            Toggle(true);
        }
    }
}
