/*
 * A HUD health bar that follows a fighter through a FighterFloatingWidget. Initialize stores the
 * fighter and listens to its life changes and to the combat results event. It sets the fill to the
 * current life fraction, marks any max-life clamp with a separator and a second background, and
 * picks player or enemy colours. The bar hides when reported life falls below zero, or when
 * results arrive and IAmTheWinner() is false. FighterWorldMarker creates the bar and sets its
 * opacity through the CanvasGroup.
 */
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

public class LifeBar : MonoBehaviour
{
    public Slider slider;
    public Slider background;
    public Slider maxLifeClampedBackground;
    public Image fill;
    public Vector3 anchorOffset;

    public Color playerFillColor;
    public Color playerBackgroundColor;
    public Color enemyFillColor;
    public Color enemyBackgroundColor;

    public AbstractFighter Fighter { get; private set; }

    public Image exampleCondition;

    public GameObject maxLifeSeparator;

    private RectTransform canvasTransform;

    private CanvasGroup canvasGroup;

    private void Awake()
    {
        // SetOpacity relies on this CanvasGroup, so the bar's object must carry one.
        canvasGroup = GetComponent<CanvasGroup>();    
        exampleCondition.gameObject.SetActive(false);
    }

    public void Initialize(AbstractFighter _fighter)
    {
        this.Fighter = _fighter;
        this.Fighter.MyLifeModule.OnLifeChange += HandleOnLifeChange;

        FighterFloatingWidget floatingWidget = this.gameObject.AddComponent<FighterFloatingWidget>();
        floatingWidget.Init(_fighter, anchorOffset);

        // The fill starts at the current percentage; later updates come from HandleOnLifeChange.
        UpdateLife(Fighter.MyLifeModule.GetPercentage());

        SetupMaxLife();

        CombatManager.Instance.OnShowingResults += HandleOnGameFinishes;

        if (_fighter.IsPlayer)
        { 
            fill.color = playerFillColor;
            background.image.color = playerBackgroundColor;
        }
        else
        {
            fill.color = enemyFillColor;
            background.image.color = enemyBackgroundColor;
        }
    }

    private void OnDisable()
    {
        if (CombatManager.Instance != null)
        {
            CombatManager.Instance.OnShowingResults -= HandleOnGameFinishes;
        }
    }

    private void HandleOnLifeChange(LifeModule _who, float _currentLife, float _previous, float _percentage)
    {
        UpdateLife(_percentage);
        // Only a strictly negative life hides the bar; it also drops the results subscription so
        // no later results event reaches this object.
        if (_currentLife < 0)
        {
            CombatManager.Instance.OnShowingResults -= HandleOnGameFinishes;
            this.gameObject.SetActive(false);
        }
    }

    private void HandleOnGameFinishes(MatchResult _matchResult, float _time)
    {
        if(_matchResult.IAmTheWinner() == false)
        {
            this.gameObject.SetActive(false);
        }
    }

    private void UpdateLife(float _progress)
    {
        this.slider.value = _progress;
    }

    public void SetOpacity(float _opacity)
    {
        this.canvasGroup.alpha = _opacity;
    }

    private void SetupMaxLife()
    {
        // The background slider shows how much of the bar the clamped maximum allows. For example,
        // with a clamp of 0.75 the separator is shown and the clamped background fills the
        // remaining 0.25.
        background.value = Fighter.MyLifeModule.GetMaxLifeClamp();

        if (background.value < 1)
        {
            maxLifeSeparator.gameObject.SetActive(true);
            // SetParent keeps the world position by default, so the separator stays where it is
            // drawn while moving under the bar's root.
            maxLifeSeparator.transform.SetParent(this.transform);

            maxLifeClampedBackground.gameObject.SetActive(true);
            maxLifeClampedBackground.value = 1f - background.value;
        }
        else
        {
            maxLifeSeparator.gameObject.SetActive(false);
            maxLifeClampedBackground.gameObject.SetActive(false);
        }
    }
}
