/*
 * Shows a resource's name in its icon color, together with its base production per hour and its
 * capacity, each under a localized label. The color for bonus text is converted to hex once and
 * cached for the rich-text color tags.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceTooltip : GFFTooltip
{
    public string resourcesPerHourKey;
    public string maxCapacityKey;

    public Color bonusCol;

    public Text resourceTitleTxt;
    public Text resourcesPerHourTxt;
    public Text resourcesPerHourDetailTxt;
    public Text maxCapacityTxt;
    public Text maxCapacityDetailTxt;

    string bonusColHex;

    /// <summary>
    /// Makes Setup do its conversion only on the first Show.
    /// </summary>
    bool setted;

    private void Setup()
    {
        if (setted)
            return;

        setted = true;

        bonusColHex = ColorToHex(bonusCol);
    }

    public override Tooltip Show(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, System.Action _doAnimation)
    {
        var r = base.Show(_target, _offset, _toolTipPosition, _doAnimation);

        Setup();

        // The target must carry a ResourceTooltipButton; its type drives every lookup below.
        ResourceTooltipButton resBtn = _target.GetComponent<ResourceTooltipButton>();
        ResourceTypes type = resBtn.type;

        int basePerHour = 0;
        int perHourBonus = 0;
        int baseCapacity = 0;


		basePerHour = CityManager.GetCityBaseProduction (type);
		perHourBonus = 0;
		baseCapacity = CityManager.GetCityBaseCapacity(type);
        

        int finalCapacity = baseCapacity;

		bool hasBonusPerHour = perHourBonus > 0;

		bool hasBonusCapacity = false;


		resourceTitleTxt.text = RebornLocalization.Get ("_" + type.ToString ());
        resourceTitleTxt.ArabicFix();
        resourceTitleTxt.color = GFFResourcesManager.Instance.GetResourceIcon(type).color;
		// Label and number are joined by a colon and a newline, so the value sits on its own line.
		resourcesPerHourTxt.text = RebornLocalization.Get (resourcesPerHourKey).ArabicFix() + ":\n" + basePerHour.ToString ();
        resourcesPerHourDetailTxt.gameObject.SetActive(hasBonusPerHour);
        if (hasBonusPerHour)
        {
            resourcesPerHourDetailTxt.text =  basePerHour.ToString() + " <color=#" + bonusColHex + ">+" + perHourBonus.ToString() + "</color>";
        }

        maxCapacityTxt.text = RebornLocalization.Get(maxCapacityKey).ArabicFix() + ":\n" + finalCapacity.ToString();
        maxCapacityDetailTxt.gameObject.SetActive(hasBonusCapacity);
        if (hasBonusCapacity)
        {
            maxCapacityDetailTxt.text = baseCapacity.ToString() +" <color=#" + bonusColHex + ">+" + 0 + "</color>";
        }
        
        

        return r;
    }

    /// <summary>
    /// Each channel becomes two uppercase hex digits and alpha is dropped: a Color32 of 255, 128, 0
    /// gives FF8000, the form the &lt;color=#...&gt; tags expect.
    /// </summary>
    private string ColorToHex(Color32 _col)
    {
        return _col.r.ToString("X2") + _col.g.ToString("X2") + _col.b.ToString("X2");
    }
}
