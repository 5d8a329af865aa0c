/*
 * Tracks per-resource quantities for an enum T, keyed by enum name, in a CryptedData dictionary
 * with a ScrambledInt mirror and optional capacity caps. TryAdd clamps additions to capacity, and
 * the public TrySubstract overloads pay an entry only when the balance covers it, raising
 * NoResourcesEvent otherwise and recording what was spent in LastPayment. Both write the
 * dictionary through SetResource, which raises OnResourcesModified, and then update the mirror.
 * Reads use the mirror when GameFSM.useScrambledData is on and it has the key, else the
 * dictionary. ResourcesHCStepEquation prices quantities or seconds in hard coins.
 */
using System;
using System.Collections.Generic;
using GameSparksRT;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using ElmeNex.Core.Utils;

[Serializable]
public class ResourcesCollection<T> where T : struct, IConvertible {
    public T type;
    public int quantity;

    public ResourcesCollection() {}
	public ResourcesCollection(T _type, int _quantity) {
		this.type = _type;
		this.quantity = _quantity;
	}

    /// <summary>
    /// Keys come from the enum's ToString; a type listed twice makes Dictionary.Add throw
    /// ArgumentException.
    /// </summary>
    public static Dictionary<string, int> ToDictionary(ResourcesCollection<T>[] _resources) {
        Dictionary<string, int> dict = new Dictionary<string, int>();
        foreach (ResourcesCollection<T> r in _resources) {
            dict.Add(r.type.ToString(), r.quantity);
        }
        return dict;
    }

    /// <summary>
    /// Zero counts as positive here: only a negative quantity fails, and an empty array returns
    /// true.
    /// </summary>
    public static bool AllPositives(ResourcesCollection<T>[] _resources) {
        foreach (ResourcesCollection<T> r in _resources) {
            if (r.quantity < 0)
                return false;
        }
        return true;
    }

    public static bool AllPositives(ResourcesCollection<T> _resources) {
        return (_resources.quantity >= 0);
    }

    /// <summary>
    /// Changes the array's elements in place, which works because ResourcesCollection is a class;
    /// negatives are kept.
    /// </summary>
    public static void CleanPositives(ResourcesCollection<T>[] _resources) {
        foreach (ResourcesCollection<T> r in _resources) {
            if (r.quantity > 0)
                r.quantity = 0;
        }
    }

    public static void CleanPositives(ResourcesCollection<T> _resource) {
        if (_resource.quantity > 0)
            _resource.quantity = 0;
    }
}

[Serializable]
public class ResourcesIcons<T> where T : struct, IConvertible {
    public T type;
    public Sprite sprite;
    public Color color;
    public string pathToIconPackTexture;

    public ResourcesIcons() {}

    public Texture2D LoadResourcePackTexture() {
        if (string.IsNullOrEmpty(pathToIconPackTexture))
            return null;

        Texture2D t = Resources.Load<Texture2D>(pathToIconPackTexture);

        if (t == null)
            return null;

        return t;
    }
}

[Serializable]
public class ResourcesOptions<T> where T : struct, IConvertible {
    public T type;
    public int initialCapacity;
    public ResourcesHCStepEquation hardCoinConversion;
    public AudioClip sound;
    public bool isConvertible;
    public string rewardPath;

    public ResourcesOptions() {}
}

/// <summary>
/// Price curve through Step points of (xValue, gems); steps must be sorted by ascending xValue,
/// because GetValue stops at the first step above the input.
/// </summary>
[Serializable]
public class ResourcesHCStepEquation {
    [Serializable]
    public class Step {
        public float xValue = 0;
        public float gems = 0;

        public Step() {}
    }

    public Step[] steps;

    public ResourcesHCStepEquation() {}

    /// <summary>
    /// Below the first step x costs that step's gems, between steps it is interpolated linearly and
    /// floored. Example with steps (60,1) and (3600,20): x=30 gives 1, x=1800 gives
    /// floor(1740/(3540/19)+1)=floor(10.34)=10, x=7200 gives 40.
    /// </summary>
    public int GetValue(float _xValue) {
        if (steps == null || steps.Length == 0) {
            return 9999;
        }

        // A single step at (1,1) means one gem per unit: x is truncated, so 12.7 gives 12.
        if (steps.Length == 1 && steps[0].xValue == 1 && steps[0].gems == 1) {
            return (int)_xValue;
        }

        // Checked before the first-step floor price, so 0 costs nothing even when the first step
        // charges gems.
        if (_xValue == 0)
            return 0;

        if (_xValue < steps[0].xValue)
            return (int)steps[0].gems;

        for (int i = 1; i < steps.Length; i++) {
            if (_xValue < steps[i].xValue) {
                // The divisor is x-distance per gem; neighbouring steps with equal gems make it
                // infinite, so the term is 0 and the lower step's gems are returned.
                float result = (_xValue - steps[i-1].xValue) / ((steps[i].xValue - steps[i-1].xValue) / (steps[i].gems - steps[i-1].gems)) + steps[i-1].gems;
                return Mathf.FloorToInt(result);
            }
        }

        // Beyond the last step the price scales linearly from the origin through the last step and
        // is rounded rather than floored.
        float resultIfBigger = (_xValue / steps[steps.Length-1].xValue * steps[steps.Length-1].gems);
        return Mathf.RoundToInt(resultIfBigger);
    }
}

/// <summary>
/// Instance is per closed type T, so each resource enum has its own singleton; Awake points it at
/// the newest manager and keeps that object across scene loads.
/// </summary>
public abstract class ResourcesManager<T> : MonoBehaviour where T : struct, IConvertible {
    public delegate void ResourceModifyHandler(T _resource, int _oldQuantity, int _newQuantity, Transform _source);
    public event ResourceModifyHandler OnResourcesModified;

    /// <summary>
    /// Receives the balance after the attempted payment, which is negative: holding 3 and needing 5
    /// passes -2, not 5.
    /// </summary>
    public delegate void NoResourcesHandler(T _resource, int _needed);
    public event NoResourcesHandler NoResourcesEvent;

    public static ResourcesManager<T> Instance { get; private set; }

    public bool Initialized { get; private set; }

    protected virtual void Awake() {
        Instance = this;

        LastPayment = new List<ResourcesCollection<T>>();

        DontDestroyOnLoad(gameObject);
    }

    protected virtual void OnDestroy() {
        Instance = null;
    }

    public List<ResourcesCollection<T>> LastPayment {
        get;
        private set;
    }

    /// <summary>
    /// Plain quantities per enum name; the safe getters read StoredValue and the unsafe ones
    /// CachedValue.
    /// </summary>
    CryptedData<Dictionary<string, int>> quantities = new CryptedData<Dictionary<string, int>>(new Dictionary<string, int>());
    /// <summary>
    /// Caps per enum name, null until Initialize or OverwriteCapacities sets them; a missing key or
    /// a 0 value means no cap.
    /// </summary>
    private Dictionary<string, int> capacities;

    public ResourcesHCStepEquation skipTimeCost;
    public ResourcesHCStepEquation skipTimeCostForChests;

    protected abstract ResourcesOptions<T>[] GetResourceOptions();

    /// <summary>
    /// Runs at most once until ResetAll clears Initialized. A null quantities dictionary is
    /// replaced by an empty one so the names of T can be added to it.
    /// </summary>
    public virtual void Initialize(Dictionary<string, int> _resources, Dictionary<string, int> _capacities) {
        if (Initialized)
            return;
		
        quantities.StoredValue = _resources;
        capacities = _capacities;

        if (GetQuantities(true) == null)
            quantities.StoredValue = new Dictionary<string, int>();       

        //Fix for recent new resources, they need to be initialized on local saves
        string[] totalResources = Enum.GetNames(typeof(T));

        Dictionary<string, int> quants = GetQuantities(true);

        foreach (string res in totalResources) {
            if (!quants.ContainsKey(res)) {
                 quants.Add(res, 0);
            }
        }

        SetQuantities(quants);


        Initialized = true;

    }

    public void OverwriteResources(Dictionary<string, int> _resources) {
        quantities.StoredValue = _resources;
    }

    /// <summary>
    /// Keys found only in _fallback are added to _data itself with the fallback value, then _data
    /// becomes the mirror: _data with key A and fallback {A:5, B:3} gains B at 3 and keeps its own
    /// A.
    /// </summary>
    public void OverwriteScrambledData(Dictionary<string, ScrambledInt> _data, Dictionary<string, int> _fallback) {
        foreach (string key in _fallback.Keys) {
            if (!_data.ContainsKey(key)) {
                _data[key] = new ScrambledInt(_fallback[key]);
            }
        }

        scrambledData = _data;
    }

    public void OverwriteCapacities(Dictionary<string, int> _capacities) {
        capacities = _capacities;
    }

    public Dictionary<string, int> GetQuantities(bool _safe = true) {
        if (_safe) {
            return quantities.StoredValue;
        }
        else {
            return quantities.CachedValue;
        }
    }

    public void SetQuantities(Dictionary<string, int> _quantities) {
        quantities.StoredValue = _quantities;
    }

    /// <summary>
    /// Clears Initialized so the next Initialize call runs again; capacities must be non-null here,
    /// since Clear is called on it directly.
    /// </summary>
    public void ResetAll() {
        Dictionary<string, int> q = GetQuantities(true);
        q.Clear();
        SetQuantities(q);

        capacities.Clear();

        ResetAllScrambledInts();

        Initialized = false;
    }

    /// <summary>
    /// Writes 0 with a null event source, and zeroes the mirror only where it already has an entry.
    /// </summary>
    public void Reset(T _resource) {
        SetResource(_resource, 0, null);

        if (HasScrambledInt(_resource)) {
            GetScrambledInt(_resource).Assign(0);
        }
    }

    /// <summary>
    /// Writes an absolute quantity without a capacity check: callers pass the new total, not the
    /// amount to add.
    /// </summary>
    void AddSkippingCapacity(T _resource, int _quantity, Transform _source = null) {
        SetResource(_resource, _quantity, _source);
    }

    /// <summary>
    /// Returns the amount actually added; zero or negative input returns 0 before any write, event
    /// or mirror change.
    /// </summary>
    public virtual int TryAdd(T _resource, int _quantityToAdd, Transform _source = null, bool _isPayment = false, bool _safeMode = true) {
        if (_quantityToAdd < 0) {
            return 0;
        }

		if (_quantityToAdd == 0) {
			return 0;
		}

        // GetResource may read the mirror, so with scrambled data on the new total is built on the
        // mirror's value.
        int value = GetResource(_resource, true);
        
        int result = value + _quantityToAdd;

        int quantToAdd = _quantityToAdd;

        if (_safeMode) {
            int maxCapacity = GetMaxCapacity(_resource);
            // Clamps to the room under the cap: value 90, capacity 100 and 25 to add give 115, 15
            // over, so 10 is added and returned; at or over the cap nothing is written.
            quantToAdd = (result <= maxCapacity) ? _quantityToAdd : Mathf.Max(0, _quantityToAdd - (result - maxCapacity));
            if (quantToAdd > 0) {
                this.AddSkippingCapacity(_resource, (quantToAdd + value), _source);
            }
        }
        else {
            this.AddSkippingCapacity(_resource, (quantToAdd + value), _source);
        }

        if (HasScrambledInt(_resource)) {
            GetScrambledInt(_resource).Add(quantToAdd);
        }
        else {
            SetScrambledInt(_resource, value + quantToAdd);
        }

        // Savings get the requested _quantityToAdd, only for non-payment additions to a resource
        // whose name contains HARD_COIN and only when the controller allows saving on earning.
        if (HardCoinsSavingsController.Instance.AddSavingsWhenEarn()
            && _resource.ToString().Contains("HARD_COIN") && !_isPayment) {
            HardCoinsSavingsController.Instance.AddHardCoins(_quantityToAdd);
        }

        return quantToAdd;
    }

    /// <summary>
    /// Takes the absolute amount first, so 5 and -5 cost the same and GetResourceDiff never answers
    /// int.MaxValue for it. Returns the balance left; a negative result changes nothing but raises
    /// NoResourcesEvent.
    /// </summary>
    private int TrySubstract(T _resource, int _quantity, Transform _source = null) {

        _quantity = Mathf.Abs(_quantity);

        int result = GetResourceDiff(_resource, _quantity);

        if (result < 0) {
            if (NoResourcesEvent != null)
                NoResourcesEvent(_resource, result);
        }
        else {
            SetResource(_resource, result, _source);

            if (HasScrambledInt(_resource)) {
                GetScrambledInt(_resource).Subtract(_quantity);
            }
            else {
                SetScrambledInt(_resource, result);
            }

            if (registerPaymentFlag)
                LastPayment.Add(new ResourcesCollection<T>(_resource, _quantity));
        }

        // Only a payment that went through saves a share of what it spent.
        if (result >= 0 && HardCoinsSavingsController.Instance.AddSavingsWhenSpend()
            && _resource.ToString().Contains("HARD_COIN")) {
            HardCoinsSavingsController.Instance.AddHardCoins(_quantity);
        }

        return result;
    }

    /// <summary>
    /// Set by the public TrySubstract overloads around their calls so LastPayment holds exactly the
    /// entries paid in that call.
    /// </summary>
    bool registerPaymentFlag = true;
    /// <summary>
    /// Entries are tried independently in order: a shortfall on one neither stops nor undoes the
    /// others. Each returned entry holds the balance left, negative where it was not paid.
    /// </summary>
    public ResourcesCollection<T>[] TrySubstract(ResourcesCollection<T>[] _resources, Transform _source = null) {
        ResourcesCollection<T>[] paid = new ResourcesCollection<T>[_resources.Length];
        int counter = 0;

        registerPaymentFlag = true;
        LastPayment.Clear();

        foreach (ResourcesCollection<T> r in _resources) {
            int subs = TrySubstract(r.type, r.quantity, _source);
            paid[counter] = new ResourcesCollection<T>(r.type, subs);

            counter++;
        }

        registerPaymentFlag = false;

        return paid;
    }

    public ResourcesCollection<T> TrySubstract(ResourcesCollection<T> _resource, Transform _source = null) {
        if (_resource == null) return null;

        ResourcesCollection<T> ret = new ResourcesCollection<T>();

        registerPaymentFlag = true;
        LastPayment.Clear();

        int subs = TrySubstract(_resource.type, _resource.quantity, _source);
        ret = new ResourcesCollection<T>(_resource.type, subs);

        registerPaymentFlag = false;

        return ret;
    }

    public int GetResource(T _resource, bool _safe = true) {
        // With scrambled data on, the value comes from the scrambled mirror; a resource without a
        // mirror reads its plain quantity, as in GetResourceDiff.
        if (GameFSM.useScrambledData && HasScrambledInt(_resource)) {
            return GetScrambledInt(_resource).GetUnsafeValue(); //This behaviour may vary. Make sure is called from the controller if integrity check
        }
        else {
            // On this path _safe picks stored or cached quantities, and a missing key or null
            // dictionary reads as 0.
            string key = _resource.ToString();

            Dictionary<string, int> quantities = _safe ? this.GetQuantities() : this.GetQuantities(false);

            if (quantities != null && quantities.ContainsKey(key))
                return quantities[key];

            return 0;
        }
    }

    public Dictionary<string, int> GetAllResources(bool _safe = true) {
         return this.GetQuantities(_safe);
    }

    public Dictionary<string, ScrambledInt> GetScrambledData() {
        return scrambledData;
    }


    /// <summary>
    /// No capacities dictionary, no key for the type, or a stored 0 all give int.MaxValue, so
    /// TryAdd never clamps that type.
    /// </summary>
    public int GetMaxCapacity(T _resource) {
        int capacity = 0;

        string key = _resource.ToString();

        if (capacities != null && capacities.ContainsKey(key)) {
            capacity = capacities[key];

            if (capacity == 0)
                capacity = int.MaxValue;
        }
        else
            capacity = int.MaxValue;

        return capacity;
    }

    /// <summary>
    /// Raises each cap by the entry's quantity, or by its change from the same index in
    /// _previousCapacities: previous 50 and new 80 add 30. Zero entries are skipped; each type
    /// needs an existing capacities key, as += on a missing key throws KeyNotFoundException.
    /// </summary>
    public void ModifyMaxCapacities(ResourcesCollection<T>[] _newCapacities, ResourcesCollection<T>[] _previousCapacities = null) {
        for (int i = 0; i < _newCapacities.Length; i++) {
            ResourcesCollection<T> c = _newCapacities[i];
            ResourcesCollection<T> previous = null;

            if (_previousCapacities != null)
                previous = _previousCapacities[i];

            if (c.quantity == 0)
                continue;

            if (previous != null) {
                capacities[c.type.ToString()] += (c.quantity - previous.quantity);
            }
            else {
                capacities[c.type.ToString()] += c.quantity;   
            }

            if (OnResourcesModified != null)
                OnResourcesModified(c.type, GetResource(c.type), GetResource(c.type), transform);
        }
    }
    
    /// <summary>
    /// Zero left after paying counts as enough; a negative quantity always passes, since
    /// GetResourceDiff answers int.MaxValue for it.
    /// </summary>
    public bool HasEnoughResource(T _resource, int _quantity) {
        return GetResourceDiff(_resource, _quantity) >= 0;
    }

    public bool HasEnoughResource(string _resource, int _quantity) {
        return GetResourceDiff(_resource, _quantity) >= 0;
    }

    public bool HasEnoughResources(ResourcesCollection<T>[] _resources) {
        bool result = true;
        ResourcesCollection<T>[] diffs = GetResourcesDiff(_resources);

        foreach (ResourcesCollection<T> r in diffs) {
            if (r.quantity < 0) {
                result = false;
                break;
            }
        }

        return result;
    }

    public bool HasEnoughResources(Dictionary<string, int> _resources) {
        bool result = true;
        ResourcesCollection<T>[] diffs = GetResourcesDiff(_resources);

        foreach (ResourcesCollection<T> r in diffs) {
            if (r.quantity < 0) {
                result = false;
                break;
            }
        }

        return result;        
    }

    public float GetCapacityDiff(T _resource, int _quantityToAdd) {
        int resourceValue = GetResource(_resource);
        int result = GetMaxCapacity(_resource) - (resourceValue + _quantityToAdd);

        return (float)result;
    }

    public int GetResourceDiff(T _resource, int _quantity) {
        return GetResourceDiff(_resource.ToString(), _quantity);
    }

    /// <summary>
    /// Uses the same mirror-or-dictionary choice as GetResource but always the stored dictionary;
    /// on the dictionary path an absent key gives 0.
    /// </summary>
    public int GetResourceDiff(string _resource, int _quantity) {
        if (_quantity < 0)
            return int.MaxValue;

        if (GameFSM.useScrambledData && HasScrambledInt(_resource)) {
            return GetScrambledInt(_resource).GetUnsafeValue() - _quantity;
        }
        else {
            int value = 0;

            if (GetQuantities() != null && GetQuantities().ContainsKey(_resource)) {
                value = GetQuantities()[_resource] - _quantity;
            }

            return value;
        }
    }

    public ResourcesCollection<T>[] GetResourcesDiff(ResourcesCollection<T>[] _resources) {
        ResourcesCollection<T>[] results = new ResourcesCollection<T>[_resources.Length];
        for (int i = 0; i < _resources.Length; i++) {
            ResourcesCollection<T> r = _resources[i];
            int diff = this.GetResourceDiff(r.type, r.quantity);
            ResourcesCollection<T> result = new ResourcesCollection<T>(r.type, diff);
            results[i] = result;
        }

        return results;
    }

    public ResourcesCollection<T> GetResourcesDiff(ResourcesCollection<T> _resources) {
        int diff = this.GetResourceDiff(_resources.type, _resources.quantity);
        ResourcesCollection<T> result = new ResourcesCollection<T>(_resources.type, diff);

        return result;
    }

    public ResourcesCollection<T>[] GetResourcesDiff(Dictionary<string, int> _resources) {
        ResourcesCollection<T>[] results = new ResourcesCollection<T>[_resources.Count];

        int i = 0;
        foreach (KeyValuePair<string, int> kv in _resources) {
            int diff = this.GetResourceDiff(kv.Key, kv.Value);

            T resourceRaw = (T)Enum.Parse(typeof(T), kv.Key);

            ResourcesCollection<T> result = new ResourcesCollection<T>(resourceRaw, diff);
            results[i] = result;
            i++;
        }

        return results;
    }

    /// <summary>
    /// Single-resource writer for Reset, TryAdd and TrySubstract; a missing key is added at 0, so
    /// the event reports 0 as the old quantity.
    /// </summary>
    private void SetResource(T _resource, int _quantity, Transform _source) {
        if (quantities.StoredValue == null)
            return;

        Dictionary<string, int> quants = GetQuantities(true);

        string key = _resource.ToString();
        if (!quants.ContainsKey(key))
            quants.Add(key, 0);

        int oldQuantity = quants[key];

        quants[key] = _quantity;

        SetQuantities(quants);

        if (OnResourcesModified != null)
            OnResourcesModified(_resource, oldQuantity, _quantity, _source);
    }

    Dictionary<string, ScrambledInt> scrambledData = new Dictionary<string, ScrambledInt>();

    public void ResetAllScrambledInts() {
        string[] totalResources = Enum.GetNames(typeof(ResourceTypes));

        if (totalResources != null && totalResources.Length > 0) {
            for (int i=0; i<totalResources.Length; i++) {
                if (HasScrambledInt(totalResources[i])) {
                    GetScrambledInt(totalResources[i]).Assign(0);
                }
            }
        }
    }

    public bool HasScrambledInt(string _resourceStr) {
        return scrambledData.ContainsKey(_resourceStr);
    }

    public bool HasScrambledInt(T _resource) {
        return scrambledData.ContainsKey(_resource.ToString());
    }

    public ScrambledInt GetScrambledInt(T _resource) {
        return GetScrambledInt(_resource.ToString());
    }

    /// <summary>
    /// Never returns null; any entry it creates stays in the mirror, so HasScrambledInt turns true
    /// for that key and later reads go through the mirror.
    /// </summary>
    public ScrambledInt GetScrambledInt(string _resourceStr) {
        ScrambledInt val = null;
        if (scrambledData.ContainsKey(_resourceStr)) {
            val = scrambledData[_resourceStr];
        }
        else {
            val = null;
        }

        if (val == null) { //Fallback to old non scrambled data
            if (quantities.StoredValue.ContainsKey(_resourceStr)) {
                val = new ScrambledInt(quantities.StoredValue[_resourceStr]);
                scrambledData[_resourceStr] = val;
            }
        }

        if (val == null) {//Fallback, initializes values for new resource types
            val = new ScrambledInt(0);
            scrambledData[_resourceStr] = val;
        }

        return val;
    }

    public void SetScrambledInt(T _keyResource, int _value) {
        SetScrambledInt(_keyResource.ToString(), _value);
    }

    /// <summary>
    /// An existing entry is updated through Assign rather than replaced, so ScrambledInt objects
    /// handed out earlier remain the ones in the map.
    /// </summary>
    public void SetScrambledInt(string _key, int _value) {
        if (scrambledData.ContainsKey(_key)) {
            scrambledData[_key].Assign(_value);
        }
        else {
            scrambledData.Add(_key, new ScrambledInt(_value));
        }
    }


    public ResourcesOptions<T> GetResourceOption(T _type) {
        ResourcesOptions<T> res = null;

        foreach (ResourcesOptions<T> r in GetResourceOptions()) {
            if (r.type.Equals(_type)) {
                res = r;
                break;
            }
        }

        return res;
    }

    /// <summary>
    /// Zero quantities are skipped; negative ones are priced by their absolute value.
    /// </summary>
    public int ConvertToHardCoin(ResourcesCollection<T>[] _costs) {
        int cost = 0;

        foreach (ResourcesCollection<T> c in _costs) {
            if (c.quantity == 0)
                continue;

            cost += ConvertToHardCoin(c.type, c.quantity);
        }

        return cost;
    }

    /// <summary>
    /// Each priced type needs an entry in GetResourceOptions; otherwise res is null and reading
    /// hardCoinConversion throws NullReferenceException.
    /// </summary>
    public int ConvertToHardCoin(T _type, int _quantity) {
        _quantity = Mathf.Abs(_quantity);

        ResourcesOptions<T> res = GetResourceOption(_type);

        int cost = res.hardCoinConversion.GetValue(_quantity);

        return cost;
    }

    public int ConvertToHardCoin(float _timeInSeconds) {
        return skipTimeCost.GetValue(_timeInSeconds);
    }

    public int ConvertToHardCoinForChests(float _timeInSeconds) {
        return skipTimeCostForChests.GetValue(_timeInSeconds);
    }
}
