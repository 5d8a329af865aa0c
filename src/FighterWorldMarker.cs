/*
 * Draws a ground marker under a fighter, or a free marker when no fighter is given. It holds three
 * sprite sets, friend, enemy and neutral; currentVars is the one in use. Initialize chooses the
 * set, creates a LifeBar copy in the HUD once per marker, and shows the default marker at half
 * opacity. The marker hides itself when combat results are shown. Most display methods start from
 * ToggleOff, which hides every piece of the current set, and then enable the pieces they need.
 * LateUpdate moves the marker to the fighter's position every frame.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FighterWorldMarker : MonoBehaviour
{
    // This table exists due to the internal representation of the areas
    // and the ranges we use for the gameplay. If we refactor the range representation, we might use it
    private static readonly float[] AREA_SIZES_TABLE = new float[7] { 0f, 2.3f, 3.844498f, 5.398864f, 6.960582f, 8.532038f, 9.97f };

    #region Inspector variables
    [System.Serializable]
    public class VarsForFighterSide
    {
        public SpriteRenderer defaultMarker;
        public SpriteRenderer canBeSelectedMarker;
        public SpriteRenderer selectedMarker;
        public SpriteRenderer area;
        public SpriteRenderer negativeMarker;
        public Renderer aurea;
        public Color color;
        public ParticleSystem particles;

        public void SetColor()
        {
            SetColor(this.color);
        }

        

        public void SetColor(Color _color)
        {
            this.defaultMarker.color = _color;
            this.selectedMarker.color = _color;
            this.canBeSelectedMarker.color = _color;
            this.area.color = _color;
            // Renderer.material gives this renderer its own material instance, so tinting it does
            // not change other renderers that share the material.
            this.aurea.material.color = _color;
            this.negativeMarker.color = _color;
            ParticleSystem.MainModule main = this.particles.main;
            main.startColor = _color;
        }

        public void SetOpacity(float _newOpacity)
        {
            // Opacity starts from the colour the markers show now, so a Disabled or custom colour
            // keeps its hue.
            Color color = this.defaultMarker.color;

            color.a = _newOpacity;

            SetColor(color);
        }

    }

    public VarsForFighterSide friendlyVars;
    public VarsForFighterSide enemyVars;
    public VarsForFighterSide neutralVars;
    public float defaultRadius = 5.0f;
    public float minOpacityForlifeBar = 0.7f;

    public LifeBar lifeBar;

    public float yOffset = 0.1f;

    public Color disabledColor = Color.grey;
    #endregion

    /// <summary>
    /// This stays null until SetScheme runs with a non-Disabled scheme. ToggleOff checks for null;
    /// the other methods assume it is set.
    /// </summary>
    private VarsForFighterSide currentVars;
    private AbstractFighter fighter;

    /// <summary>
    /// CanBeSelectedMarker sets this and ToggleOff clears it. It blocks repeated
    /// CanBeSelectedMarker calls and lets SelectedMarker keep the can-be-selected pieces visible.
    /// </summary>
    private bool alreadySelected = false;
    private bool lifeBarInstantiated = false;
    private bool m_customManagement = false;
    /// <summary>
    /// While true, DefaultMarker leaves the default sprite hidden and GetRadius returns 0.
    /// </summary>
    private bool m_defaultMarkerDisabled = false;

    public enum ColorScheme { Friend, Enemy, Neutral, NoChange, Disabled }

    public void Initialize(NewCombatHud _newCombatHud, ColorScheme _scheme, AbstractFighter _fighter = null)
    {
        this.fighter = _fighter;

        // For a dead fighter the marker hides without subscribing, creating a life bar or choosing
        // a scheme.
        if (this.fighter != null && fighter.IsDead())
        {
            this.gameObject.SetActive(false);
            return;
        }

        // Removing the handler before adding it keeps a single subscription when Initialize is
        // called again.
        CombatManager.Instance.OnShowingResults -= HandleOnGameFinishes;
        CombatManager.Instance.OnShowingResults += HandleOnGameFinishes;

        // We initialize the life bar in case there is a fighter
        if (this.fighter != null && lifeBarInstantiated == false)
        {
            // The prefab reference is replaced by its instance, and lifeBarInstantiated stops a
            // second copy on re-initialization. SetAsFirstSibling draws the bar behind the other
            // HUD children.
            this.lifeBar = Instantiate<LifeBar>(this.lifeBar);
            this.lifeBar.transform.SetParent(_newCombatHud.transform, false);
            this.lifeBar.transform.SetAsFirstSibling();
            this.lifeBar.gameObject.SetActive(true);
            this.lifeBar.Initialize(_fighter);

            lifeBarInstantiated = true;
        }
        else
        {
            // Without a fighter, ToggleLifeBar does nothing.
            ToggleLifeBar(true);
        }

        // We set the color scheme
        SetScheme(_scheme);

        // We display the Default Marker, that is the World sprite
        DefaultMarker(0.5f);
    }

    private void OnDisable()
    {
        if (CombatManager.Instance != null)
        {
            CombatManager.Instance.OnShowingResults -= HandleOnGameFinishes;
        }

        if (this.fighter != null && lifeBar != null)
        {
            this.lifeBar.gameObject.SetActive(false);
        }
    }

    private void HandleOnGameFinishes(MatchResult _matchResult, float _animationTime)
    {
        CombatManager.Instance.OnShowingResults -= HandleOnGameFinishes;

        this.gameObject.SetActive(false);
    }

    public void SetScheme(ColorScheme _scheme)
    {
        // Disabled keeps the current side's set and tints it with disabledColor, so a side must
        // have been chosen before. The other schemes replace currentVars and restore that side's
        // base colour.
        if (_scheme != ColorScheme.Disabled)
        {
            this.currentVars = GetVarsForScheme(_scheme);

            this.currentVars.SetColor();
        }
        else
        {
            this.currentVars.SetColor(disabledColor);
        }
    }

    private VarsForFighterSide GetVarsForScheme(ColorScheme _scheme)
    {
        VarsForFighterSide varsForFighterSide = null;

        switch (_scheme)
        {
            case ColorScheme.Enemy:
                varsForFighterSide = this.enemyVars;
                break;

            case ColorScheme.Friend:
                varsForFighterSide = this.friendlyVars;
                break;

            case ColorScheme.Neutral:
                varsForFighterSide = this.neutralVars;
                break;

            case ColorScheme.NoChange:
                // NoChange returns the set already in use. Disabled matches no case and gets null.
                varsForFighterSide = this.currentVars;
                break;
        }

        return varsForFighterSide;
    }

    /// <summary>
    /// Shows the default world maker.
    /// </summary>
    public void DefaultMarker(float _opacity = 1f)
    {
        // The order matters. Opacity is applied first, ToggleOff then hides every piece, and the
        // default sprite comes back unless it was disabled.
        SetOpacity(_opacity);
        ToggleOff();
        if (m_defaultMarkerDisabled)
            return;
        currentVars.defaultMarker.gameObject.SetActive(true);
    }

    public void ToggleDefaultMarker(bool toggle)
    {
        m_defaultMarkerDisabled = !toggle;
        currentVars.defaultMarker.gameObject.SetActive(toggle);
    }

    public void CanBeSelectedMarker(float _area)
    {
        CanBeSelectedMarker();

        if (_area > 0f)
        {
            this.currentVars.area.gameObject.SetActive(true);
            ChangeScale(_area);
        }
    }

    public void CanBeSelectedMarker()
    {
        if (alreadySelected == false)
        {
            // This resets to the default marker at full opacity, then adds the can-be-selected
            // ring and particles. Later calls do nothing until ToggleOff clears alreadySelected.
            DefaultMarker();
            this.currentVars.canBeSelectedMarker.gameObject.SetActive(true);

            this.currentVars.particles.gameObject.SetActive(true);

            alreadySelected = true;
        }
    }

    public void SelectedMarker(int _area = 0)
    {
        SetOpacity(1f);

        // In the can-be-selected state nothing is hidden, so the selected marker and aurea are
        // added on top of what is already shown.
        if (alreadySelected == false)
        {
            ToggleOff();
        }


        this.currentVars.selectedMarker.gameObject.SetActive(true);

        this.currentVars.aurea.gameObject.SetActive(true);

        // With the default area of 0 the ring is left as it was.
        if (_area > 0)
        {
            this.currentVars.area.gameObject.SetActive(true);

            ChangeScale(_area);
        }
    }

    public void NegativeMarker()
    {
        DefaultMarker(0.5f);

        this.currentVars.negativeMarker.gameObject.SetActive(true);
    }


    public void SetArea(float _meters, ColorScheme _color = ColorScheme.NoChange)
    {
        // DefaultMarker hides the other pieces; then the area ring is shown and scaled.
        DefaultMarker();
        currentVars.area.gameObject.SetActive(true);

        ChangeScale(_meters);

        // Opacity is reapplied from the side's base colour before the area ring is recoloured.
        SetOpacity(0.5f);

        // The ring alone takes the requested scheme's base colour at alpha 0.5. With NoChange that
        // is the current side's colour.
        Color color = GetVarsForScheme(_color).color;
        color.a = 0.5f;

        currentVars.area.color = color;
    }

    public void ToggleOff()
    {
        alreadySelected = false;

        if(currentVars == null)
        {
            return;
        }

        this.currentVars.defaultMarker.gameObject.SetActive(false);
        this.currentVars.selectedMarker.gameObject.SetActive(false);
        this.currentVars.canBeSelectedMarker.gameObject.SetActive(false);
        this.currentVars.area.gameObject.SetActive(false);
        this.currentVars.aurea.gameObject.SetActive(false);
        this.currentVars.negativeMarker.gameObject.SetActive(false);

        // Particles are null-checked here only; SetColor and the selection methods use them
        // directly.
        if (this.currentVars.particles != null)
        {
            this.currentVars.particles.gameObject.SetActive(false);
        }
    }

    public void ToggleLifeBar(bool _toggle)
    {
        if (this.fighter != null && lifeBarInstantiated == true)
        {
            this.lifeBar.gameObject.SetActive(_toggle);
        }
    }

    public void ForceUpdate()
    {
        if (this.fighter != null)
        {
            this.UpdatePosition(this.fighter.MyTransform.position);
        }
    }

    private void LateUpdate()
    {
        this.ForceUpdate();
    }

    public void UpdatePosition(Vector3 _newPosition)
    {
        // With the default yOffset of 0.1, a fighter standing at y = 0 gets its marker at y = 0.1.
        _newPosition.y += yOffset;
        this.transform.position = _newPosition;
    }

    public Color GetCurrentColor()
    {
        return this.currentVars.defaultMarker.color;
    }
    public float GetRadius()
    {
        if (m_defaultMarkerDisabled)
            return 0;
        float radius = 0f;

        // The radius comes from whichever sprite is active, default first and then selected. Its
        // local x scale is multiplied by defaultRadius, so a scale of 0.8 with radius 5 gives 4.
        // If neither sprite is active, the radius is 0.
        if (this.currentVars.defaultMarker.gameObject.activeSelf)
        {
            Vector3 scale = this.currentVars.defaultMarker.transform.localScale;
            radius = scale.x * defaultRadius;

        }
        else if (this.currentVars.selectedMarker.gameObject.activeSelf)
        {
            radius = this.currentVars.selectedMarker.transform.localScale.x * defaultRadius;
        }

        return radius;
    }

    public void SetOpacity(float _opacity)
    {
        this.currentVars.SetOpacity(_opacity);

        if (this.fighter != null)
        {
            // Mathf.Clamp raises values below minOpacityForlifeBar and keeps the rest, so 0.5
            // becomes 0.7 and 1 stays 1. This keeps the life bar readable while the marker is
            // faded.
            float clampedValue = Mathf.Clamp(_opacity, minOpacityForlifeBar, _opacity);
            this.lifeBar.SetOpacity(clampedValue);
        }
    }

    private void ChangeScale(float _scale)
    {
        // The cast drops the fraction, so 2.7 uses index 2 and 10 is clamped to index 6.
        int scaleIntPart = (int)_scale;

        if (scaleIntPart >= AREA_SIZES_TABLE.Length)
        {
            scaleIntPart = (AREA_SIZES_TABLE.Length - 1);
        }

        float value = AREA_SIZES_TABLE[scaleIntPart];
        
        this.currentVars.area.transform.localScale = Vector3.one * value;
    }

    public void SetCustomManagement()
    {
        // This flag is only stored here and reported by HasCustommanagement.
        m_customManagement = true;
    }

    public bool HasCustommanagement()
    {
        return m_customManagement;
    }
}
