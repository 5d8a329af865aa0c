/*
 * Keeps the player's orb inventory, with each kind keyed as color and size joined by an
 * underscore, such as "BLUE_BIG". It keeps two tables side by side, plain integer counts and
 * ScrambledInt values. Add and Substract update both tables, while reads and checks use the
 * scrambled table when GameFSM.useScrambledData is set and the plain one otherwise. Initialize
 * fills the tables once from GameData, OverwriteResources replaces them, and ResetAll clears them
 * so Initialize can run again. OrbCollection is the color, size and amount triple that callers
 * pass around, and every change is reported through OnOrbsModified.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One orb kind with an amount; GetKey yields the same key string that OrbManager uses for its
/// tables.
/// </summary>
[Serializable]
public class OrbCollection
{
    public OrbManager.OrbColor orbColor;
    public OrbManager.OrbSize orbSize;
    public int quantity;

    public OrbCollection(OrbManager.OrbColor _color, OrbManager.OrbSize _size, int _quantity = 1)
    {
        orbColor = _color;
        orbSize = _size;
        quantity = _quantity;
    }

    public string GetKey()
    {
        return OrbManager.GetKey(orbColor, orbSize);
    }
}

public class OrbManager : MonoBehaviour
{
    public enum OrbColor
    {
        GREEN,
        ORANGE,
        BLUE,
        PINK,
        NONE
    }

    public enum OrbSize
    {
        SMALL,
        MEDIUM,
        BIG,
        NONE
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it points to the most recently awakened manager
    /// until that one is destroyed.
    /// </summary>
    public static OrbManager Instance { get; private set; }
    public bool Initialized { get; private set; }
    public delegate void OrbModifyHandler(string _resource, int _oldQuantity, int _newQuantity, Transform _source);
    public event OrbModifyHandler OnOrbsModified;

    Dictionary<string, int> quantities = new Dictionary<string, int>();
    /// <summary>
    /// Kept alongside quantities; a key may exist in one table and not the other, which Add and
    /// Substract handle by seeding the missing scrambled entry.
    /// </summary>
    Dictionary<string, ScrambledInt> scrambledData = new Dictionary<string, ScrambledInt>();

    public AudioClip orbSound;
    public OrbsDefinition orbsDefinition;

    protected virtual void Awake()
    {
        Instance = this;
    }

    protected virtual void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Produces keys like "GREEN_SMALL"; GetOrbColor and GetOrbSize split this form back apart.
    /// </summary>
    public static string GetKey(OrbColor _color, OrbSize _size)
    {
        return string.Format("{0}_{1}", _color.ToString(), _size.ToString());
    }

    public static OrbColor GetOrbColor(string _orb)
    {        
        // Takes the text before the first underscore, so "PINK_MEDIUM" yields PINK; a name that is
        // not in the enum makes Enum.Parse throw.
        string code = _orb.Split(Convert.ToChar("_"))[0];
        return (OrbColor)Enum.Parse(typeof(OrbColor), code);
    }    
    
    public static OrbSize GetOrbSize(string _orb)
    {
        // Takes the second piece, so a key without an underscore throws on the index.
        string code = _orb.Split(Convert.ToChar("_"))[1];
        return (OrbSize)Enum.Parse(typeof(OrbSize), code);
    }

    public static string GetLocalizedColor( OrbColor _color )
    {
        // Colors without a case, such as NONE, are looked up under their plain enum name.
        string key = _color.ToString();
        switch ( _color )
        {
            case OrbColor.BLUE:
                key = "SCULPTOR_STATUE_MAIA";
                break;
            case OrbColor.GREEN:
                key = "SCULPTOR_STATUE_VULCAN";
                break;
            case OrbColor.ORANGE:
                key = "SCULPTOR_STATUE_MARS";
                break;
            case OrbColor.PINK:
                key = "SCULPTOR_STATUE_JUNO";
                break;
            default:
                break;
        }
        string result = RebornLocalization.Get(key);

        return result;
    }

    public static string GetLoclaizedSize(OrbSize _size)
    {
        string key = _size.ToString();
        switch (_size)
        {
            case OrbSize.BIG:
                key = "SCULPTOR_STATUE_BIG";
                break;
            case OrbSize.MEDIUM:
                key = "SCULPTOR_STATUE_MEDIUM";
                break;
            case OrbSize.SMALL:
                key = "SCULPTOR_STATUE_SMALL";
                break;
            default:
                break;
        }
        string result = RebornLocalization.Get(key);

        return result;
    }

    public static string GetLoclaizedDescription(OrbColor _color, bool _short)
    {
        string key = _color.ToString();
        switch (_color)
        {
            case OrbColor.BLUE:
                key = _short ? "SCULPTOR_STATUE_BLUE_DESCRIPTION_SHORT" : "SCULPTOR_STATUE_BLUE_DESCRIPTION_LONG";
                break;
            case OrbColor.GREEN:
                key = _short ? "SCULPTOR_STATUE_GREEN_DESCRIPTION_SHORT" : "SCULPTOR_STATUE_GREEN_DESCRIPTION_LONG";
                break;
            case OrbColor.ORANGE:
                key = _short ? "SCULPTOR_STATUE_ORANGE_DESCRIPTION_SHORT" : "SCULPTOR_STATUE_ORANGE_DESCRIPTION_LONG";
                break;
            case OrbColor.PINK:
                key = _short ? "SCULPTOR_STATUE_PINK_DESCRIPTION_SHORT" : "SCULPTOR_STATUE_PINK_DESCRIPTION_LONG";
                break;
            default:
                break;
        }
        string result = RebornLocalization.Get(key);

        return result;
    }

    public void Initialize(GameData _gameData)
    {
        // Counts are loaded first; then the saved scrambled table is completed from them and
        // adopted.
        Initialize(_gameData.orbs);
        
        OverwriteScrambledData(_gameData.scrambledOrbs, _gameData.orbs);
    }

    public void Initialize(Dictionary<string, int> _orbs)
    {
        // A second call does nothing once Initialized is set; ResetAll clears the flag.
        if (Initialized) return;
        
        // A null or empty input keeps the current table.
        quantities = (_orbs == null || _orbs.Count <= 0) ? GetQuantities() : _orbs;

        // A default table is built only when the table is still empty, and only this branch sets
        // Initialized.
        if (GetQuantities() == null || GetQuantities().Count == 0)
        {
            quantities = new Dictionary<string, int>();

            // Both enums include NONE, so the loops create 5 × 4 = 20 keys, including "NONE_NONE".
            string[] colors = Enum.GetNames(typeof(OrbColor));
            string[] sizes = Enum.GetNames(typeof(OrbSize));

            for (int i = 0; i < colors.Length; i++)
            {
                for (int j = 0; j < sizes.Length; j++)
                {
                    OrbColor orbColor = (OrbColor)Enum.Parse(typeof(OrbColor), colors[i]);
                    OrbSize orbSize = (OrbSize)Enum.Parse(typeof(OrbSize), sizes[j]);
                    string resource = orbColor.ToString() + "_" + orbSize.ToString();
                    // The starting amount comes from GetOrbQuantity. With scrambling on, it reads
                    // the scrambled table; otherwise the new plain table has no entries yet, so it
                    // gives 0.
                    int quantity = GetOrbQuantity(resource);

                    if (GetQuantities().ContainsKey(resource))
                    {
                        GetQuantities()[resource] += quantity;
                    }

                    else
                    {
                        GetQuantities().Add(resource, quantity);
                    }
                }
            }

            Initialized = true;
        }
    }

    public void OverwriteResources(GameData _gameData)
    {
        OverwriteResources(_gameData.orbs);

        OverwriteScrambledData(_gameData.scrambledOrbs, _gameData.orbs);
    }

    public void OverwriteResources(Dictionary<string, int> _orbs)
    {
        // Only the plain counts are cleared here; the GameData overload then replaces the whole
        // scrambled table.
        quantities.Clear();

        foreach (var key in _orbs.Keys)
        {
            string name = key;
            Add(name, _orbs[key]);
        }
    }

    public void OverwriteScrambledData( Dictionary<string, ScrambledInt> _data, Dictionary<string, int> _fallback )
    {
		// Keys present only in the plain counts get a scrambled entry built from the plain value.
		// The passed dictionary is then kept as the scrambled table, so the caller's dictionary is
		// changed in place.
		foreach ( var fallbackKey in _fallback.Keys )
		{
			if ( !_data.ContainsKey(fallbackKey) )
			{
				_data[fallbackKey] = new ScrambledInt(_fallback[fallbackKey]);
			}
		}

		scrambledData = _data;
    }

    Dictionary<string, int> GetQuantities()
    {
        return quantities;
    }

    public void ResetAll()
    {
        // Clearing both tables and the flag lets Initialize rebuild from scratch.
        GetQuantities().Clear();
        scrambledData.Clear();
        Initialized = false;
    }

    public Sprite GetSprite(OrbColor _color, OrbSize _size)
    {
        return orbsDefinition.GetSprite(_color, _size);
    }

    public Color GetColor(OrbColor _color)
    {
        // A color's RGB value is read from the SMALL definition of that color.
        return orbsDefinition.GetRgbColor(_color, OrbSize.SMALL);
    }

    public void Add(OrbCollection _orb, Transform _source = null)
    {
        Add(_orb.GetKey(), _orb.quantity, _source);
    }

    public void Add(string _orb, int _quantity, Transform _source = null)
    {
        if (GetQuantities() == null) return;

        // Negative amounts are dropped without raising an event; removals go through Substract.
        if (_quantity < 0)
        {
            return;
        }

        int old = 0;

        if (GetQuantities().ContainsKey(_orb))
        {
            old = GetQuantities()[_orb];
            // old holds the count before adding; for a new key it stays 0.
            GetQuantities()[_orb] += _quantity;
        }
        else
        {
            GetQuantities().Add(_orb, _quantity);
        }

        if ( !scrambledData.ContainsKey(_orb) )
        {
            // When there is no scrambled entry yet, it is seeded from the plain count before this
            // amount, and then the amount is added.
            int questionableValue = 0;
            if ( quantities.ContainsKey(_orb) )
            {
                // For example, a plain count of 7 after adding 3 gives a seed of 4, and the Add
                // below brings the scrambled value to 7.
                questionableValue = quantities[_orb] - _quantity;
            }
            scrambledData.Add( _orb, new ScrambledInt(questionableValue) );
        }
        scrambledData[_orb].Add(_quantity);

        if (OnOrbsModified != null)
        {
            // Listeners receive the previous count and the amount added, not the resulting total.
            OnOrbsModified(_orb, old, _quantity, _source);
        }
    }

    public void Substract(OrbCollection[] _resources, Transform _source = null)
    {
        foreach (OrbCollection resource in _resources)
        {
            Substract(resource.GetKey(), resource.quantity, _source);
        }
    }

    public void Substract (string _resource, int _quantity, Transform _source = null)
    {
        // The sign is dropped, so -5 and 5 both remove five.
        _quantity = Mathf.Abs( _quantity );
        int diff = GetOrbDiff(_resource, _quantity);
        // GetOrbDiff returns -1 for an unknown key, so a missing key or too few orbs ends the call
        // before the table is indexed.
        if (diff < 0) return;

        int old = GetQuantities()[_resource];
        GetQuantities()[_resource] -= _quantity;

        if (!scrambledData.ContainsKey(_resource))
        {
            int questionableValue = 0;
            if (quantities.ContainsKey(_resource))
            {
                // Seeded from the count before removal, e.g. a plain 4 after removing 3 gives 7,
                // and the subtraction brings it back to 4.
                questionableValue = quantities[_resource] + _quantity;
            }
            scrambledData.Add(_resource, new ScrambledInt(questionableValue));
        }

        scrambledData[_resource].Subtract(_quantity);

        if (OnOrbsModified != null)
        {
            // Same argument order as Add: the previous count and the amount removed.
            OnOrbsModified(_resource, old, _quantity, _source);
        }

    }

    public int GetOrbQuantity(string _resource)
    {
		// With scrambling on, a key missing from the scrambled table counts as 0, even if the
		// plain table has it.
		if ( GameFSM.useScrambledData )
		{
			if ( scrambledData != null && scrambledData.ContainsKey(_resource) )
			{
				return scrambledData[_resource].GetUnsafeValue();
			}
			else
			{
				return 0;
			}
		}
        else if (GetQuantities() != null && GetQuantities().ContainsKey(_resource))
        {
            return GetQuantities()[_resource];
        }
        return 0;
    }

    public int GetOrbQuantity(OrbColor _color, OrbSize _size )
    {
		string resource = GetKey( _color, _size );
        return GetOrbQuantity(resource);
    }

    public Dictionary<string, int> GetAllOrbs()
    {
        return quantities;
    }

    public Dictionary<string, ScrambledInt> GetAllOrbsScrambled()
    {
        return scrambledData;
    }
	
	public OrbCollection GetOrb(string _key, int _value)
	{
        OrbColor color = GetOrbColor( _key );
        OrbSize size = GetOrbSize( _key );
		return new OrbCollection( color, size, _value );
	}

    /// <summary>
    /// Each entry is checked on its own, so two entries with the same key are not summed against
    /// the stock.
    /// </summary>
    public bool HasEnoughOrbs(OrbCollection[] _orbs)
    {
        foreach (OrbCollection orb in _orbs)
        {
            if (!HasEnoughOrbs(orb.GetKey(), orb.quantity))
            {
                return false;
            }
        }
        return true;
    }

    public bool HasEnoughOrbs(string _orb, int _quantity)
    {        
        return GetOrbDiff(_orb, _quantity) >= 0;
    }

    public bool HasEnoughOrbs(OrbCollection _orb)
    {
        if (!HasEnoughOrbs(_orb.GetKey(), _orb.quantity))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns stock minus the requested amount, e.g. 10 held and 3 asked gives 7. An unknown key
    /// gives -1 even for a request of 0, and a negative request gives int.MaxValue, which always
    /// passes HasEnoughOrbs.
    /// </summary>
    public int GetOrbDiff( string _resource, int _quantity )
    {
        if (_quantity < 0) return int.MaxValue;
        
        int diff = -1;

		if ( GameFSM.useScrambledData )
		{
            if ( scrambledData.ContainsKey( _resource ) )
            {
                diff = scrambledData[_resource].GetUnsafeValue() - _quantity;
            }
		}
		else if ( GetQuantities().ContainsKey( _resource ) )
		{
			diff = GetQuantities()[_resource] - _quantity;
		}

        return diff;
    }
}
