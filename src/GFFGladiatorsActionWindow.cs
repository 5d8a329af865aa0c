/*
 * Base window that lists a building's fighters as slot rows and provides helpers to filter and
 * sort them. Open with a building stores the building, highlighted fighter and origin string, then
 * runs the parameterless Open. That Open sets the bonus label, scrolls to the start and, if any
 * listed fighter is no longer found in the game data, closes and reopens the window with the same
 * arguments. Close destroys every row, first calling Remove on action-info rows so their
 * subscriptions and thumbnail requests are dropped. Rows call TaskStatusChanged when their
 * fighter's task starts or ends; here it does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GFFGladiatorsActionWindow : GFFWindow
{

    /// <summary>
    /// NONE makes SortGladiatorCollection return the input order and ignore the reversed flag.
    /// </summary>
    public enum SORTING
    {
        NONE,
        NAME,
        HEALTH,
        POWER,
        XP
    }

    public ScrollRect scroll;

    public int minSlots = 9;

    protected Building myBuilding;
    public GFFEmptySlot emptyInfo;
    public GameObject startParticles;
    public GameObject endParticles;
    public AudioClip startSound;
    public AudioClip endSound;
    public Text bonusText;

    public BonusTypes compatibleBonus;
    protected CityFighter highlightFighter;
    protected string fromWhere;

    /// <summary>
    /// The list can hold slots that are not action-info rows, so loops over it cast with as and
    /// skip the ones that fail.
    /// </summary>
    public List<GFFSlotUI> gladiatorListInfo = new List<GFFSlotUI>();


	public virtual void Open(Building _building, CityFighter _highlightFighter = null, string _fromWhere ="")
	{
		myBuilding = _building;
		highlightFighter = _highlightFighter;
        fromWhere = _fromWhere;

		Open();

        EventTracker.Instance.UIInteraction("View", this.name, "Window");
    }

	public override void Open()
	{
		base.Open();
        SetBonusText();

		// Vertical 1 is the top of a ScrollRect, so the list opens scrolled to its start.
		scroll.normalizedPosition = Vector2.one;

		for (int i = 0; i < gladiatorListInfo.Count; i++)
		{
			GFFGladiatorActionInfo gai = gladiatorListInfo[i] as GFFGladiatorActionInfo;
			if(gai == null)
				continue;

			string id = (gai.gladiator.Data.id);
			// A null result means the fighter has left the game data, so the row is stale.
			bool b = (GameFSM.gameData.GetFighter(id) == null);
			if (b) {
				// Close empties the list, so the loop breaks right after the reopen; the reopen
				// runs this check again on the fresh list.
				Close (true);
				Open (myBuilding, highlightFighter, fromWhere);
				break;
			}
		}
	}

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);

        // Rows are deleted after the base close, so a later Open never sees rows from an earlier
        // one.
        DeleteGladiatorList();
    }

    protected void DeleteGladiatorList()
    {
        if (gladiatorListInfo != null && gladiatorListInfo.Count > 0)
        {
            foreach (GFFSlotUI ui in gladiatorListInfo)
            {
                if (ui == null)
                    continue;

                //This is to avoid the destructor of the child classes being not called
                if (ui.GetType() == typeof(GFFGladiatorActionInfo) || ui.GetType().IsSubclassOf(typeof(GFFGladiatorActionInfo)))
                {
                    ((GFFGladiatorActionInfo)ui).Remove();
                }

                // Every non-null slot's GameObject is destroyed, and the list is then cleared so
                // the next Open starts empty.
                Destroy(ui.gameObject);
            }

            gladiatorListInfo.Clear();
        }
    }

    protected override void OpenFromStack()
    {
        // Rows are refreshed when the window returns from the stack, because their fighters may
        // have changed while it was hidden.
        foreach (GFFSlotUI ui in gladiatorListInfo)
        {
            GFFGladiatorActionInfo gai = ui as GFFGladiatorActionInfo;

            if (gai != null)
            {
                gai.UpdateStatus();
            }
        }

        base.OpenFromStack();
    }

    protected CityFighter[] GetFilteredGladiators(Predicate<CityFighter> _comparator)
    {
        // FindAll returns a new list, so the array can be reordered without touching the city's
        // own list.
        return CityManager.Instance.GetAllFighters().FindAll(_comparator).ToArray();
    }


    /// <summary>
    /// Keys are sorted ascending and, when reversed, the finished array is flipped, which also
    /// flips the order of fighters with equal keys.
    /// </summary>
    protected CityFighter[] SortGladiatorCollection(IEnumerable<CityFighter> _collection, SORTING _sorting, bool _reversed = false)
    {
        CityFighter[] collection;

        switch (_sorting)
        {
            case SORTING.NAME:
                collection = _collection.OrderBy(x => x.Data.name).ToArray();
                break;
            case SORTING.HEALTH:
                collection = _collection.OrderBy((CityFighter x) => x.GetHealthProgress()).ToArray();
                break;
            case SORTING.POWER:
                collection = _collection.OrderBy((CityFighter _fighter) =>
                {
                    if (_fighter != null)
                    {
                        FighterStatsMonobehaviourWrapper wrapper = _fighter.GetComponent<FighterStatsMonobehaviourWrapper>();
                        if (wrapper != null)
                        {
                            // Power is negated so that an ascending sort puts the strongest first:
                            // powers 120 and 80 become keys -120 and -80, so 120 comes first.
                            return -wrapper.fighterStats.GetPower();
                        }
                        else
                        {
                            // A fighter without the stats wrapper is keyed by its meta level,
                            // which is not negated, so it sorts after every fighter with positive
                            // power.
                            return _fighter.Data.GetMetaLevel();
                        }
                    }

                    // Null entries get key 0.
                    return (0);
                }
                    ).ToArray();
                break;
            case SORTING.XP:
                collection = _collection.OrderBy(x => x.Data.GetExpProgress()).ToArray();
                break;
            default:
                return _collection.ToArray();
        }

        if (_reversed)
        {
            collection = collection.Reverse().ToArray();
        }

        return collection;
    }

    /// <summary>
    /// Unlike SortGladiatorCollection, reversing uses OrderByDescending, which keeps fighters with
    /// equal keys in their input order.
    /// </summary>
    protected CityFighter[] CustomSortGladiatorCollection<T>(IEnumerable<CityFighter> _collection, Func<CityFighter, T> _sorting, bool _reversed = false)
    {
        CityFighter[] collection;

        if (_reversed)
        {
            collection = _collection.OrderByDescending(_sorting).ToArray();
        }
        else
        {
            collection = _collection.OrderBy(_sorting).ToArray();
        }

        return collection;
    }
    /// <summary>
    /// Uses GetAllGladiators instead of GetAllFighters; both sorted getters return null when there
    /// is no CityManager, so callers must handle null.
    /// </summary>
    protected CityFighter[] GetSortedGladiatorsWithoutHeroes(SORTING _sorting, bool _reversed = false)
    {
        // CityManager Instance may be null
        if (CityManager.Instance == null)
            return null;
        return SortGladiatorCollection(CityManager.Instance.GetAllGladiators(), _sorting, _reversed);
    }

    protected CityFighter[] GetSortedGladiators(SORTING _sorting, bool _reversed = false)
    {
        if (CityManager.Instance == null)
            return null;

        return SortGladiatorCollection(CityManager.Instance.GetAllFighters(), _sorting, _reversed);
    }

    /// <summary>
    /// Rows call this after their own fighter's task is added or completed; derived windows can
    /// override it to react.
    /// </summary>
    public virtual void TaskStatusChanged()
    {
    }

    public void SetBonusText()
    {
        if (bonusText != null)
        {
            // This runs only when bonusText is assigned, and it treats the building as an
            // ActionBuilding.
            ActionBuilding action = (ActionBuilding)myBuilding;

            float totalBonus = action.GetTotalBonus(BonusTypes.HEALING_TRAINING_TIME);
            // The total is used as a time multiplier: 0.8 gives (1 - 0.8) * 100 = 20, shown as 20
            // after rounding, while a total of 1 or more hides the label.
            float realBonus = (1 - totalBonus) * 100;
            if (realBonus > 0.0f)
            {
                bonusText.gameObject.SetActive(true);

				bonusText.color = CityHud.Instance.bonusTextColor;

				int roundedBonus = Mathf.RoundToInt(realBonus);
				bonusText.text = RebornLocalization.Get("_BONUS", roundedBonus.ToString());
				bonusText.ArabicFix();
            }
            else
            {
                bonusText.gameObject.SetActive(false);
            }
        }
    }
}
