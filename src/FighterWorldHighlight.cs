/*
 * A coloured world sprite that marks one fighter. RefreshIfNeeded moves the highlight under a new
 * fighter's transform and recolours it. It also moves the LifeModule.OnKill subscription to that
 * fighter, so the fighter's death hides the highlight. If the fighter has not changed, the call
 * only reactivates it. ToggleAnimation switches between the normal and selected side colours and
 * starts or stops a continuous spin in LateUpdate. OnDestroy removes the kill subscription.
 */
using DG.Tweening;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

public class FighterWorldHighlight : MonoBehaviour
{
    public Color playerColor = Color.blue;
    public Color enemyColor = Color.red;

    public Color playerColorSelected = Color.blue;
    public Color enemyColorSelected = Color.red;

    public SpriteRenderer spriteRenderer;
    public float animationSpeed = 2f;

    private AbstractFighter fighter;

    private bool animationToggle;

    public void RefreshIfNeeded(AbstractFighter _fighter)
    {
        Color _color = _fighter.IsPlayer ? playerColor : enemyColor;
        
        RefreshIfNeeded(_fighter, _color);
    }

    public void RefreshIfNeeded(AbstractFighter _fighter, Color _color)
    {
        // Colour and position change only when the fighter changes, so calling again for the same
        // fighter with a new colour keeps the old colour.
        if (SetFighterIfDifferent(_fighter))
        {
            ChangeColor(_color);
            Place(_fighter);
        }

        Toggle(true);
    }

    private bool SetFighterIfDifferent(AbstractFighter _newFighter)
    {
        if(fighter == _newFighter)
        {
            return false;
        }

        if (fighter != null)
        {
            // This unhooks the previous fighter so its death no longer hides the highlight once it
            // marks someone else.
            fighter.GetComponent<LifeModule>().OnKill -= HandleOnKill;
        }

        fighter = _newFighter;
        fighter.GetComponent<LifeModule>().OnKill += HandleOnKill;
        return true;
    }

    private void HandleOnKill(GameObject _who)
    {
        this.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (fighter != null)
        {
            fighter.GetComponent<LifeModule>().OnKill -= HandleOnKill;
        }
    }

    public void DestroyHighligh()
    {
        GameObject.Destroy(this.gameObject);
    }

    private void ChangeColor(Color _newColor)
    {
        this.spriteRenderer.color = _newColor;
    }

    public Color GetColor()
    {
        return this.spriteRenderer.color;
    }

    private void Place(AbstractFighter _fighter)
    {
        // Assigning the parent directly keeps world rotation and scale. Resetting localPosition
        // then puts the highlight at the fighter's origin.
        this.transform.parent = _fighter.MyTransform;
        this.transform.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// This reads the fighter, so RefreshIfNeeded must have set one first. Turning it off restores
    /// the plain side colour and replaces any custom colour passed to RefreshIfNeeded.
    /// </summary>
    public void ToggleAnimation(bool _toggle)
    {
        this.animationToggle = _toggle;

        Color color = Color.clear;

        if (_toggle == true)
        {
            color = fighter.IsPlayer ? playerColorSelected : enemyColorSelected;
        }
        else
        {
            color = fighter.IsPlayer ? playerColor : enemyColor;
        }

        ChangeColor(color);
    }

    public void Toggle(bool _toggle)
    {
        this.gameObject.SetActive(_toggle);
    }

    private void LateUpdate()
    {
        if(animationToggle == true)
        {
            // Transform.Rotate uses degrees around local Z, so an animationSpeed of 2 turns the
            // sprite 2 degrees per second.
            transform.Rotate(Vector3.forward * Time.deltaTime * animationSpeed);
        }
    }
}
