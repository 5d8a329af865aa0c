/*
 * Records a bonus granted by a building, with an id built from its parts, an optional expiry and a
 * cached value. The nested Group maps each bonus type to the ids of the buildings that provide it.
 * It keeps only types that still have at least one building.
 */
using System.Collections.Generic;
using System;

public class BonusData
{
    public class Group
    {
        public Dictionary<BonusTypes, List<string>> bonuses = new Dictionary<BonusTypes, List<string>>();

        /// <summary>
        /// Returns true only when the building id was newly added; a duplicate id for the same type
        /// returns false.
        /// </summary>
        public bool RegisterBonus(BonusData _bonusData)
        {
            var settedBonus = false;
            if (!bonuses.ContainsKey(_bonusData.bonusType))
                bonuses.Add(_bonusData.bonusType, new List<string>());

            if (!bonuses[_bonusData.bonusType].Contains(_bonusData.buildingId))
            {
                bonuses[_bonusData.bonusType].Add(_bonusData.buildingId);
                settedBonus = true;
            }
            return settedBonus;
        }

        public void RemoveBonus(BonusData _bonus)
        {
            if (_bonus == null) return;

            if (HasBonus(_bonus.bonusType))
            {
                // Removes every copy of the id. It then drops the type key when its list empties,
                // so HasBonus and HasSomeBonus reflect only live bonuses.
                bonuses[_bonus.bonusType].RemoveAll(x => x == _bonus.buildingId);
                if (bonuses[_bonus.bonusType].Count == 0)
                    bonuses.Remove(_bonus.bonusType);
            }
        }

        public List<string> GetBuildingsIds(BonusTypes _bonusType)
        {
            List<string> buildingsIds = null;

            if (HasBonus(_bonusType))
            {
                // Returns the stored list itself, or null when the type has no entry.
                buildingsIds = bonuses[_bonusType];
            }

            return buildingsIds;
        }

        public bool HasBonus(BonusTypes _bonusType)
        {
            return bonuses.ContainsKey(_bonusType);
        }

        public bool HasSomeBonus()
        {
            return bonuses.Count > 0;
        }
    }


    public string           buildingId;
    public string           bonusId;
    public string           randomProperty;
    /// <summary>
    /// Filled by RefreshValue from a statue's bonus value.
    /// </summary>
    public float            cachedValue;

    public BonusTypes       bonusType;

    public int              randomIndex;


    public bool             hasExpirationDate;
    public ResourceTypes    associatedResource = ResourceTypes.XP;

    /// <summary>
    /// Stays at MinValue until SetExpirationDate, which also sets hasExpirationDate.
    /// </summary>
    public DateTime         expirationDate = DateTime.MinValue;

    public BonusData() { }


    public BonusData(string _buildingId, BonusTypes _bonusType, int _randomIndex, string _randomProperty = null)
    {
        buildingId          = _buildingId;
        bonusType           = _bonusType;
        randomIndex         = _randomIndex;
        randomProperty      = _randomProperty;
        bonusId             = GenerateBonusId(_buildingId, _bonusType, _randomIndex, _randomProperty);
    }

    public static string GenerateBonusId(string _buildingId, BonusTypes _bonusType, int _randomIndex, string _randomProperty = null)
    {
        // Example: building "b1" with index 2 and no random property gives "b1_<type>_2_", because
        // string.Format renders null as empty.
        return string.Format("{0}_{1}_{2}_{3}", _buildingId, _bonusType, _randomIndex, _randomProperty);
    }

    public void RefreshValue(SculptorStatue _statue)
    {
        cachedValue = _statue.GetBonusValue();
    }

    public void SetExpirationDate(DateTime _expirationDate)
    {
        hasExpirationDate = true;
        expirationDate = _expirationDate;
    }

    public override string ToString()
    {
        return string.Format("Bonus {0} Index:{1} RandomProperty:{2} Building:{3} ExpirationDate:{4}", bonusType, randomIndex, randomProperty, buildingId, expirationDate);
    }
}
