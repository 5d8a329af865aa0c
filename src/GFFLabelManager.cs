/*
 * Builds the floating combat text shown over fighters and passes it to the FloatingLabelManager
 * found in the scene. It acts as a scene singleton: Awake stores the instance and looks up the
 * label manager, so no Show method works before Awake has run. Damage labels get their colour and
 * localization key from the attack type, whether the hit is critical, zero damage and the damage
 * type, and the key is localized through RebornLocalization.Get. Other code can queue sprites for
 * a given target and label kind through SetNextImageForLabel; the next damage or life label shown
 * for that target takes and clears them.
 */
using System;
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using Cinemachine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using HoneyTween;
using DragonBoxSecurity;

public class GFFLabelManager : MonoBehaviour {

	#region FIELDS
	//--------------------------------------------------------------------
	private FloatingLabelManager labelManger;

	public float animTime = 1.5f;

    [Header("Attack Colors")]
	public Color backColor = Color.red;
	public Color blockColor = Color.blue;
	public Color counterColor = Color.blue;
	public Color criticColor = Color.yellow;
	public Color trapColor = Color.red;
	public Color wallColor = Color.red;
    public Color defaultColor = Color.white;
	public Color absorbedColor = Color.grey;

	[Header("Damage Conditions Color")]
	public Color conditionToOtherColor = Color.white;
	public Color conditionToMyselfColor = Color.green;

	[Header("Positive Colors")]
	public Color addHealthColor = Color.green;

	[Header("Passive skills Color")]
	public Color passiveSkillsColor = Color.blue;
	public Color passiveSkillsNegativeRefreshColorIcon = Color.red;
	public Color passiveSkillsNegativeRefreshColorText = Color.red;

	/// <summary>
	/// Keys are the target's instance ID plus the label kind, for example "1234_DAMAGE", and each
	/// key maps to the sprites waiting for that target's next label of that kind.
	/// </summary>
	private Dictionary<string, List<Sprite>> nextImageForLabelRegistry = new Dictionary<string, List<Sprite>>();

    public enum NextLabelImageType {LIFE, DAMAGE}
	//--------------------------------------------------------------------

	public static GFFLabelManager Instance{ get; private set; }

	void OnDestroy(){

		// Clears the static reference so callers do not reach a destroyed manager.
		Instance = null;
	}

	void Awake()
	{

		Instance = this;
		labelManger = FindObjectOfType<FloatingLabelManager>();
	}
	#endregion

	#region PUBLIC_METHODS
	//--------------------------------------------------------------------
	public void ShowDamageLabel(Transform _transform, float _damage, AttackTypes _attackType, bool _isCritic, DamageTypes _damageType = DamageTypes.NONE)
	{

		Color _color = Color.white;
		string _additionalVerbose = string.Empty;


        // The attack type sets the first choice of colour and key; COUNTER uses blockColor, and
        // any unlisted type keeps an empty key with defaultColor.
        switch (_attackType)
		{
			case AttackTypes.BACK:
				_color = backColor;
				_additionalVerbose = "_" + _attackType.ToString();
                break;
            case AttackTypes.BLOCK:
                _color = blockColor;
				_additionalVerbose = "_" + _attackType.ToString();
				break;
			case AttackTypes.COUNTER:
                _color = blockColor;
				_additionalVerbose = "_" + _attackType.ToString();
				break;
			case AttackTypes.TRAP:
                _color = trapColor;
				_additionalVerbose = "_TRAP";
                break;
            case AttackTypes.WALL:
				_color = wallColor;
                _additionalVerbose = "_WALL";
				break;
			case AttackTypes.DODGE:
				_color = blockColor;
				_additionalVerbose = "_DODGE";
				break;
			 default:
                _color = defaultColor;
                break;
		}

		// A critical hit always takes criticColor, but _CRITIC is used only when the attack type
		// gave no key, so a critical BACK hit keeps "_BACK".
		if(_isCritic)
		{
			_color = criticColor;
			
			if(string.IsNullOrEmpty(_additionalVerbose))
				_additionalVerbose = "_CRITIC";
		}

		// For these types zero damage counts as absorbed and replaces both key and colour; zero
		// damage on BLOCK, COUNTER or DODGE keeps its own key and colour.
		switch (_attackType)
		{
			case AttackTypes.NORMAL:
			case AttackTypes.WALL:
			case AttackTypes.TRAP:
			case AttackTypes.BACK:
				if(_damage == 0)
				{
					_additionalVerbose = "DAMAGE_ABSORBED";
					_color = absorbedColor;
				}
				break;
			default:
				break;
		}

		// The damage type is a last resort, used only when no earlier step chose a key.
		if(_damageType!=DamageTypes.NONE && String.IsNullOrEmpty(_additionalVerbose)){
			_additionalVerbose = "_" + _damageType.ToString();
		}

        string labelToShow = string.Empty;

        if(_damage != 0)
        {
            // The "0" format rounds to a whole number, so 12.6 shows as 13; with a key of "_BACK"
            // the label reads "13" followed by the localized text of that key.
            string damage = _damage.ToString("0");
            string[] arguments = damage.Split('.');        
            if (arguments.Length > 1 && arguments[1] == "0"){
                damage = damage.Split('.')[0];
            }

            labelToShow = string.Format("{0} {1}", damage, RebornLocalization.Get(_additionalVerbose));
        }
        else
        {
			// With zero damage only the localized key is shown, with no number in front.
			labelToShow = string.Format("{0}", RebornLocalization.Get(_additionalVerbose));
        }

		// Damage labels use only images queued under the DAMAGE kind for this transform, and
		// showing the label uses them up.
		Sprite[] nextImage = this.ConsumeNextImageForLabel(_transform, NextLabelImageType.DAMAGE);
		labelManger.ShowLabel(labelToShow, _color, _transform, this.animTime, false, nextImage);

	}

	public void ShowLifeLabel(Transform _transform, float _quantity)
	{
		// Healing is shown with a plus sign and rounded to a whole number, so 4.5 may appear as +4
		// or +5 depending on .NET rounding, and 4.6 always as +5.
		string labelToShow = string.Format("+{0}", _quantity.ToString("0"));

		Sprite[] nextImage = this.ConsumeNextImageForLabel(_transform, NextLabelImageType.LIFE);
		labelManger.ShowLabel(labelToShow, addHealthColor, _transform, this.animTime, false, nextImage);

	}


	public void ShowConditionLabel(Transform _transform, DamageCondition.DamageConditionSerializable _damage)
	{
		Sprite _icon = _damage.damageCondition.icon;

		// A condition the executer put on itself is coloured differently from one put on someone
		// else.
		Color _color = _damage.targetIsExecuter ? conditionToMyselfColor : conditionToOtherColor;
		    
        string _verbose = "_" + _damage.damageCondition.damageType.ToString();

		_verbose = RebornLocalization.Get(_verbose);

		// Unlike the other labels this one passes true for the label manager's flag and shows the
		// condition's own icon.
		labelManger.ShowLabel(_verbose, _color, _transform, animTime, true, new Sprite[]{_icon});

	}

	public void ShowInmuneLabel(Transform _who, DamageCondition.DamageConditionSerializable _damageCondition, bool _byModifiers)
	{
		// The key depends on whether immunity came from modifiers (_IMMUNE) or not (_SAVED); this
		// label is shown for half the usual animation time.
		string _verbose = _byModifiers ? RebornLocalization.Get("_IMMUNE") : RebornLocalization.Get("_SAVED");
		Color _color = Color.white;

		labelManger.ShowLabel(_verbose, _color, _who, this.animTime/2, false, new Sprite[]{_damageCondition.damageCondition.icon});
	}

	public void ShowIcon(Transform _transform, Sprite _icon)
	{
		Color _color = Color.white;

		labelManger.ShowLabel(string.Empty, _color, _transform, this.animTime, false, new Sprite[]{_icon});
	}

    public void ShowInterrumptedLabel(Transform _transform)
    {
        Color _color = Color.white;

		labelManger.ShowLabel(RebornLocalization.Get("_INTERRUPTED"), _color, _transform, this.animTime, false, new Sprite[0]);
    }

	//Next label image methods---------
	public void SetNextImageForLabel(Transform _target, Sprite _nextLabelImage, NextLabelImageType _nextType)
	{
		string _key = string.Format("{0}_{1}", _target.GetInstanceID(), _nextType);
		
		// Creates the list the first time a target and kind are seen; after that the entry stays,
		// even when its list is empty.
		if(!this.nextImageForLabelRegistry.ContainsKey(_key)){
			this.nextImageForLabelRegistry.Add(_key, new List<Sprite>());
		}

		// The same sprite is queued at most once per target and kind until it has been used.
		if(!this.nextImageForLabelRegistry[_key].Contains(_nextLabelImage)){
			this.nextImageForLabelRegistry[_key].Add(_nextLabelImage);
		}

	}

	/// <summary>
	/// Returns null when nothing was ever queued for this target and kind; once an entry exists it
	/// returns a copy of the queued sprites, which may be an empty array, and then empties the list
	/// so each sprite is shown once.
	/// </summary>
	public Sprite[] ConsumeNextImageForLabel(Transform _target, NextLabelImageType _nextType)
	{
		Sprite[] _nextLabelImages = null;
		string _key = string.Format("{0}_{1}", _target.GetInstanceID(), _nextType);

		if(this.nextImageForLabelRegistry.ContainsKey(_key) && this.nextImageForLabelRegistry[_key]!=null)
		{
			_nextLabelImages = this.nextImageForLabelRegistry[_key].ToArray();

			//Clear the element after use it
			this.nextImageForLabelRegistry[_key].Clear();
		}
		
		return _nextLabelImages;
	}

	//--------------------------------------------------------------------
	#endregion


}
