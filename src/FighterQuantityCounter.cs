/*
 * Shows a fighter class icon and a quota count taken from a FighterClassRestrictionsSV, and
 * recolours both as the restriction changes. Initialize sets the icon, the first label and the
 * refresh subscription. Each OnRefresh then calls Refresh, which asks the restriction for its type
 * difference and redraws the count and colours from it. OnDestroy removes the subscription.
 */
using UnityEngine;
using UnityEngine.UI;

public class FighterQuantityCounter : MonoBehaviour 
{
    public Image classIcon;
    public Text quantityText;
    public Color defaultColor;
    public Color disabledColor;
    public bool quantityAsMultiplier;
    
    private int currentQuantity;
    /// <summary>
    /// Minimum LayoutElement widths that SetWidth uses for rows with and without a visible count.
    /// </summary>
    float widthWithQuantity = 187.9f;
    float widthWithNoQuantity = 137.9f;
    private FighterClassRestrictionsSV restrictionSV;

    public void Initialize(FighterClassRestrictionsSV _fighterClassRestriction) 
    {
        this.restrictionSV = _fighterClassRestriction;
        if (this.classIcon != null)
        {
            this.classIcon.sprite = FighterManager.Instance.GetClassSprite(_fighterClassRestriction.fighterType);
        }

        // A quota of zero turns the icon red and hides the count; missing references are skipped.
        if (_fighterClassRestriction.quantity == 0)
        {
            if (this.classIcon != null)
            {
                this.classIcon.color = Color.red;
            }
            if (this.quantityText != null)
            {
                this.quantityText.gameObject.SetActive(false);
            }
        }
        else if (this.classIcon != null)
        {
            this.classIcon.color = Color.white;
        }

        if (this.quantityText != null)
        {
            // A HERO row always widens and shows the count, even when the zero-quota branch has
            // just hidden it. Other types keep whatever visibility the text already has.
            if(_fighterClassRestriction.fighterType == FighterTypes.HERO)
            {
                this.SetWidth(true);
                this.quantityText.gameObject.SetActive(true);
            }
            this.quantityText.text = string.Format("x{0}", _fighterClassRestriction.quantity.ToString());
        }

        // Removing the handler before adding it keeps a single subscription when Initialize runs
        // again with the same restriction.
        this.restrictionSV.OnRefresh -= this.HandleOnRestrictionRefresh;
        this.restrictionSV.OnRefresh += this.HandleOnRestrictionRefresh;
    }
    
    private void OnDestroy()
    {
        if (this.restrictionSV != null)
        {
            this.restrictionSV.OnRefresh -= this.HandleOnRestrictionRefresh;
        }
    }
    
    private void HandleOnRestrictionRefresh()
    {
        this.Refresh();
    }
    
    public void Refresh()
    {
        int _quantity = this.restrictionSV.GetFightersTypeDiff();
        RefreshQuantity(_quantity);
    }

	private void RefreshQuantity(int _quantity)
    {
        // The difference is taken off the quota to get the current count. For example, quota 3
        // with a difference of 1 shows 2/3 in defaultColor, while a difference of 0 shows 3/3 in
        // disabledColor. A difference of zero or less always selects the disabled colours.
        int _currentQuantity = this.restrictionSV.quantity - _quantity;

        if (this.quantityText != null)
        {
            // In multiplier mode, the label shows only the quota as xN and ignores the computed
            // current count.
            if(this.quantityAsMultiplier)
            {
                this.quantityText.text = string.Format("x{0}", this.restrictionSV.quantity);
            }
            else
            {
                this.quantityText.text = string.Format("{0}/{1}", _currentQuantity, this.restrictionSV.quantity);
            }
        }

        if (_quantity > 0)
        {
            if (this.classIcon != null)
            {
                this.classIcon.color = this.defaultColor;
            }
            
            if (this.quantityText != null)
            {
                this.quantityText.color = this.defaultColor;
            }
        }
        else
        {
            if (this.classIcon != null)
            {
                this.classIcon.color = this.disabledColor;
            }
            
            if (this.quantityText != null)
            {
                this.quantityText.color = this.disabledColor;
            }
        }
    }

    public void SetWidth(bool _withQuantity)
    {
        // Without a LayoutElement on this object, the call does nothing.
        if(this.GetComponent<LayoutElement>() != null)
        {
            if(_withQuantity)
            {
                this.GetComponent<LayoutElement>().minWidth = widthWithQuantity;        
            }else
            {
                this.GetComponent<LayoutElement>().minWidth = widthWithNoQuantity;        
            }
        }
    }
}
