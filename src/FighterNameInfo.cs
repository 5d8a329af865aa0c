/*
 * Shows a fighter's class icon, name and power in a floating widget that follows the fighter.
 * Initialize fills the widget and attaches a FighterFloatingWidget. It also subscribes to the
 * static all-enemies-initialized event, and to stat changes for non-AI fighters only. AI fighters
 * show no power at first; their mission power arrives when all enemies are initialized. When the
 * combat FSM enters its combat state the widget hides and stops listening. RefreshIcons shows the
 * image behind the power text only while that text is non-empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class FighterNameInfo : MonoBehaviour
{
    public Image classIcon;
    public Image nameBackground;
    public Text nameTxt;
    public Text power;
    public Vector3 offset;

    public Color playerColor;
    public Color enemyColor;

    public AbstractFighter Fighter { get; private set; }

    public void Initialize(AbstractFighter _fighter)
    {
        this.Fighter = _fighter;

        this.classIcon.sprite = FighterManager.Instance.GetClassSprite(_fighter.type);
        this.nameTxt.text = _fighter.GetFighterName();
        this.nameTxt.ArabicFix();

        SetPower();

        FighterFloatingWidget floatingWidget = this.gameObject.AddComponent<FighterFloatingWidget>();
        // TransformVector turns the offset from the fighter's local space into world space, so it
        // follows the fighter's rotation and scale. For example, an offset of (0,2,0) on an
        // unrotated fighter scaled 1.5 becomes (0,3,0).
        floatingWidget.Init(_fighter, _fighter.MyTransform.TransformVector(offset));

        nameBackground.color = _fighter.IsPlayer ? playerColor : enemyColor;
        
        // Only non-AI fighters track live stat changes. AI power is filled once in
        // CombatManager_Instance_OnAllEnemiesInitialized instead.
        if (!_fighter.Data.isAI)
        {
            _fighter.MyStats.OnStatChanged += this.StatsChanged;
        }

        gameObject.SetActive(true);

        // This is a static event, so each call to Initialize adds another subscription.
        CombatManager.OnAllEnemiesInitialized += CombatManager_Instance_OnAllEnemiesInitialized;
    }


    private void StatsChanged(FighterStats.StatEntry _statEntry, float _oldValue)
    {
        SetPower();
    }

    private void SetPower()
    {
        if (this.power != null)
        {
            // AI fighters get an empty text here, which RefreshIcons uses to hide the power
            // background until the mission power is known.
            if(Fighter.Data.isAI == true)
            {
                this.power.text = string.Empty;
            }
            else
            {
                int power = Fighter.MyStats.GetPower(false);
                this.power.text = power.ToString();
            }
        }

        RefreshIcons();
    }

    private void OnEnable()
    {
        // This subscribes again on every enable. CombatManagerStateChange removes the handler once
        // combat starts, and OnDisable removes it whenever the object is deactivated.
        CombatManager.Instance.Fsm.OnStateChange += CombatManagerStateChange;
    }

    private void OnDisable()
    {
        if(CombatManager.Instance != null)
        {
            CombatManager.Instance.Fsm.OnStateChange -= CombatManagerStateChange;
        }
    }

    private void OnDestroy()
    {
        if (CombatManager.Instance != null)
        {
            CombatManager.OnAllEnemiesInitialized -= CombatManager_Instance_OnAllEnemiesInitialized;
        }

        if(Fighter != null)
        {
            Fighter.MyStats.OnStatChanged -= this.StatsChanged;
        }
    }

    private void CombatManagerStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
        if (_newState == CombatManager.Instance.combatState)
        {
            // Deactivating runs OnDisable, which also unsubscribes. Removing a handler that is no
            // longer attached does nothing in C#.
            gameObject.SetActive(false);

            CombatManager.Instance.Fsm.OnStateChange -= CombatManagerStateChange;
        }
    }

    private void CombatManager_Instance_OnAllEnemiesInitialized(CombatManager _combatManager)
    {
        if (Fighter.Data.isAI)
        {
            // Mission power is rounded to the nearest whole number, so 152.6 is shown as "153".
            this.power.text = Mathf.RoundToInt(Fighter.GetEnemyMissionPower()).ToString();
            RefreshIcons();
        }
    }

    private void RefreshIcons()
    {
        if (power != null)
        {
            Transform parent = power.transform.parent;
            if (parent != null)
            {
                Image image = parent.GetComponent<Image>();
                if (image != null)
                {
                    // The image on the power text's parent is shown only when the text has
                    // content.
                    image.enabled = !string.IsNullOrEmpty(power.text);
                }
            }
        }
    }
}
