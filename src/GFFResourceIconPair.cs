/*
 * Shows a resource amount with an optional icon and can tint the amount when the player holds less
 * than it shows. The tint check runs on SetWithQuantityCheck and again whenever
 * GFFResourcesManager reports a change to the same resource type. That handler is subscribed only
 * while the object is enabled. Default colors are captured once by Initialize, which both Awake
 * and CheckAvailability call.
 */
using UnityEngine;
using UnityEngine.UI;

public class GFFResourceIconPair : MonoBehaviour {
    public Text quantityLabel;
    public Image iconSprite;

    public Color noMoneyColor;
    public Color noMoneyBorderColor;

    public ResourcesCollection<ResourceTypes> Resource { get; private set; }

    Color defaultColor;
    Color defaultBorderColor;

    static readonly string FREE_LABEL = "_FREE";

	public bool autoCheck = true;

    Outline outline;

    void Awake() {
        Initialize();
    }

    bool initialized = false;
    /// <summary>
    /// Guarded so the colors are captured only once, before any tint is applied; a later capture
    /// after tinting would take the no-money color as the default.
    /// </summary>
    public void Initialize() {
        if(initialized) return;

        initialized = true;
        outline = quantityLabel.GetComponent<Outline>();
        defaultColor = quantityLabel.color;
        if(outline != null)
            defaultBorderColor = outline.effectColor;
    }

    /// <summary>
    /// Subscribes only while enabled, so a disabled pair ignores changes. If the manager does not
    /// exist yet, nothing is subscribed until the next enable.
    /// </summary>
    void OnEnable() {
        if(GFFResourcesManager.Instance != null)
            GFFResourcesManager.Instance.OnResourcesModified += HandleOnResourcesModified;
    }
    void OnDisable() {
        if(GFFResourcesManager.Instance != null)
            GFFResourcesManager.Instance.OnResourcesModified -= HandleOnResourcesModified;


    }

    public void SetReward(RewardCollection _missionReward) {
        Set(_missionReward.quantity, _missionReward.rewardType.GetSprite());
    }

    /// <summary>
    /// An amount of zero shows the localized "_FREE" label; other amounts are shown unsigned, so
    /// -50 and 50 both display "50".
    /// </summary>
    public void Set(int _amount, Sprite _sprite) {
        if(_amount != 0)
            quantityLabel.text = Mathf.Abs(_amount).ToString();
        else {
          string localizedText = RebornLocalization.Get(FREE_LABEL);
          quantityLabel.text = localizedText;
			RebornLocalizationExt.ArabicFix(quantityLabel);
        }

        if(_sprite != null) {
            iconSprite.gameObject.SetActive(true);
            iconSprite.sprite = _sprite;
            iconSprite.preserveAspect = true;
        } else {
            iconSprite.gameObject.SetActive(false);
        }

        gameObject.SetActive(true);
    }

    public void SetResource(ResourcesCollection<ResourceTypes> _resource, Sprite _sprite = null) {
        Resource = _resource;
        Set(_resource.quantity, _sprite);
        // Only the hard-coin icon is tilted, by -13 degrees on z.
        if(_sprite != null && _resource.type == ResourceTypes.HARD_COIN) {
            iconSprite.transform.eulerAngles = new Vector3(0, 0, -13);
        }
    }

    public void SetWithQuantityCheck(ResourcesCollection<ResourceTypes> _resource, Sprite _sprite = null) {
        SetResource(_resource, _sprite);
        CheckAvailability();
    }

    /// <summary>
    /// Compares the shown quantity with the amount the manager reports. Needing more than is owned
    /// gets the no-money colors, and equal or less restores the defaults; for example, a cost of
    /// 120 with 100 owned is tinted. Resource must already be set, which SetWithQuantityCheck and
    /// the change handler both ensure.
    /// </summary>
    void CheckAvailability() {
		if(!autoCheck) return;


		Initialize();
        if(Resource.quantity > GFFResourcesManager.Instance.GetResource(Resource.type, true)) {
            quantityLabel.color = noMoneyColor;
            if(outline != null)
                outline.effectColor = noMoneyBorderColor;
        } else {
            quantityLabel.color = defaultColor;
            if(outline != null)
                outline.effectColor = defaultBorderColor;
        }
    }

    /// <summary>
    /// Reacts only to the type this pair shows; the check reads the current amount from the manager
    /// again.
    /// </summary>
    void HandleOnResourcesModified(ResourceTypes _resource, int _oldQuantity, int _newQuantity, Transform _source) {
        if(Resource != null && _resource == Resource.type) {
            CheckAvailability();
        }
    }
}
