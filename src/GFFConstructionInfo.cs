/*
 * Fills one entry of the building-selection menu for a building. Initialize picks one of three
 * states: buildable, with level-0 costs, build time and a wired button; blocked by count, with a
 * max-reached or HQ-needed label; or not yet allowed at the current HQ level. Clicking a buildable
 * entry places a temporary building, closes all windows and logs a UI interaction.
 */
using UnityEngine;
using Reborn.TaskManaging;
using UnityEngine.UI;

/// <summary>
/// Simple class that contains the references to all the visual elements of each item in the building selection menu
/// </summary>
public class GFFConstructionInfo : MonoBehaviour
{
    public Text buildName;
    public Text infoTime;
    public Text infoHowManyHave;
    public Text labelHqRequired;
    public Image iconBuild;
    public Image clock;
    public Image background;
    public RebornButton buildButton;
    public GFFResourceIconPair gold, wood, stone, iron;
    public BuildingTooltipButton tooltip;

    public string keyOF;
    public string keyMaxReached;
    public string keyHqRequired;
	
	public Material disabledMaterial;

	public GameObject enable;
	public GameObject disable;

    // Use this for initialization
    void Awake ()
    {
        // Every resource icon starts hidden. Initialize reveals only resources whose cost is
        // positive.
        gold.gameObject.SetActive( false );
        wood.gameObject.SetActive( false );
        iron.gameObject.SetActive( false );
        stone.gameObject.SetActive( false );
    }

    ResourcesCollection<ResourceTypes>[] resourceCollection;
    Building building;

    public void Initialize( Building _building )
    {
        building = _building;
        tooltip.building = _building;
        buildName.text = RebornLocalization.Get( _building.nameKey );
        buildName.ArabicFix();

        // True when the current HQ level allows at least one of this building.
        bool aux = _building.buildTaskProperty.GetMaxAllowed( CityManager.GetHqLevel() ) > 0;
        iconBuild.sprite = _building.GetIconBuilding();
        // Exception for this building name: it counts as available when one already stands in the
        // city, even if the current HQ level allows none.
        if (_building.name == "ClanBuilding")
        {
            int counter = CityManager.Instance.GetCountBuildingInCity(_building);
            if (counter >= 1)
            {
                aux = true;
            }
        }
        if ( aux )
        {
            int actual = CityManager.Instance.GetCountBuildingInCity( _building );

            // Compares the count in the city with the limit returned by GetMaxBuildings() without
            // a level argument.
            bool _maxReach = actual >= _building.GetMaxBuildings();

            if ( !_maxReach )
            {
                // Time and costs are both taken for level 0, the cost of constructing the
                // building.
                infoTime.text = Task<ResourceTypes>.GetFormatedDate( _building.GetTimeCostInSeconds( 0 ) );
				
				resourceCollection = _building.GetLevelCosts( 0 );
                foreach ( ResourcesCollection<ResourceTypes> _col in resourceCollection )
                {
                    if (_col.quantity > 0)
                    {
                        if ( _col.type == ResourceTypes.GOLD )
                        {
                            gold.gameObject.SetActive( true );
                            Sprite _sprite = GFFResourcesManager.Instance.GetResourceIcon( ResourceTypes.GOLD ).sprite;
                            gold.SetWithQuantityCheck( _col, _sprite );
                        }
                        if ( _col.type == ResourceTypes.IRON )
                        {
                            iron.gameObject.SetActive( true );
                            Sprite _sprite = GFFResourcesManager.Instance.GetResourceIcon( ResourceTypes.IRON ).sprite;
                            iron.SetWithQuantityCheck( _col, _sprite );
                        }
                        if ( _col.type == ResourceTypes.STONE )
                        {
                            stone.gameObject.SetActive( true );
                            Sprite _sprite = GFFResourcesManager.Instance.GetResourceIcon( ResourceTypes.STONE ).sprite;
                            stone.SetWithQuantityCheck( _col, _sprite );
                        }
                        if ( _col.type == ResourceTypes.WOOD )
                        {
                            wood.gameObject.SetActive( true );
                            Sprite _sprite = GFFResourcesManager.Instance.GetResourceIcon( ResourceTypes.WOOD ).sprite;
                            wood.SetWithQuantityCheck( _col, _sprite );
                        }
                    }
                }

				enable.SetActive (true);
				disable.SetActive (false);
				// The click handler is attached only in the buildable state, so blocked entries do
				// nothing when clicked.
				buildButton.OnClickEvent += OnClickHandler;

                // Set label colors
                var buildTimeBonus = GameFSM.gameData.GetGlobalAccumulatedBonus (BonusTypes.BUILD_TIME);
                // Any nonzero build-time bonus tints the time label and the clock with the HUD's
                // bonus color.
                if (buildTimeBonus != 0) {
                    infoTime.color = CityHud.Instance.bonusTextColor;
                    clock.color = CityHud.Instance.bonusTextColor;
                }
            }
            else
            {
                int _maxHqLevel = CityManager.Instance.GetMaxHqLevel();
                // Checks again against the limit at the highest HQ level. If even that does not
                // allow another copy, the entry shows max reached; otherwise it shows the HQ level
                // needed.
                bool _maxReached = (CityManager.Instance.GetCountBuildingInCity( _building ) >= _building.GetMaxBuildings ( _maxHqLevel ));
                if (_maxReached)
                {
                    labelHqRequired.text = RebornLocalization.Get( keyMaxReached );
                    labelHqRequired.ArabicFix();
                }
                else
                {
                    labelHqRequired.text = GetNeededHQLevelLabel();
                    labelHqRequired.ArabicFix();
                }

                DisableImage( iconBuild );
                DisableImage( background );

				enable.SetActive (false);
				disable.SetActive (true);
            }
            infoHowManyHave.gameObject.SetActive( true );
            // Shows count, localized "of" and the limit at the last index of maxAllowedForHQLevel.
            // For example, 2 built with a top limit of 4 gives "2 <of> 4".
            infoHowManyHave.text = string.Format( "{0} {1} {2}",CityManager.Instance.GetCountBuildingInCity( _building ).ToString(), RebornLocalization.Get( keyOF ), _building.GetMaxBuildings( _building.buildTaskProperty.maxAllowedForHQLevel.Length - 1 ).ToString() );
            infoHowManyHave.ArabicFix();
        }
        else
        {
            // Not allowed at this HQ level: needed-level label, greyed images and a hidden count.
            labelHqRequired.text = GetNeededHQLevelLabel();
            labelHqRequired.ArabicFix();

            DisableImage( iconBuild );
            DisableImage( background );


			enable.SetActive (false);
			disable.SetActive (true);
            infoHowManyHave.gameObject.SetActive( false );
        }
    }

    void OnClickHandler( GameObject _obj )
    {
        Build( building );

        EventTracker.Instance.UIInteraction("StartAction", building.GetOriginalPrefabName(), "Building");
    }

    public string GetUnlocalizedBuildingName()
    {
        return building.GetOriginalPrefabName();
    }

    private void Build( Building _newBuilding )
    {
        CityManager.Instance.PlaceTempBuilding( _newBuilding );
        GFFWindow.CloseAll();
    }

    private void DisableImage( Image _image )
    {
        _image.material = disabledMaterial;
    }
    
    /// <summary>
    /// Scans from the current HQ level up to the maximum, inclusive, for the first level whose
    /// limit exceeds the current count. For example, with 1 built, HQ 3 and limits of 1 at levels 3
    /// and 4 and 2 at level 5, it returns 5. If no level qualifies, the label shows 0.
    /// </summary>
    private string GetNeededHQLevelLabel ( )
    {
        int actual = CityManager.Instance.GetCountBuildingInCity( building );
        int maxHqLevel = CityManager.Instance.GetMaxHqLevel();

        int hqNeeded = 0;
        for ( int i = CityManager.GetHqLevel() ; i < maxHqLevel + 1; i++)
        {
            int _maxBuildings = building.GetMaxBuildings(i);
            if ( _maxBuildings > actual)
            {
                hqNeeded = i;
                break;
            }
        }

        return string.Format( "{0} {1}", RebornLocalization.Get( keyHqRequired ), hqNeeded );
    }
}
