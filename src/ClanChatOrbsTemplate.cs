/*
 * Drives one orb slot in the clan chat donation UI, in one of two modes chosen by isDonate. A
 * donate slot reads the player's stock of its orb color and size and greys out at zero. A donated
 * slot shows the quantity already set on it, or becomes an empty slot at zero. Clicks check the
 * error flags these methods set, then either show a localized error or raise OnAddedOrbs or
 * OnRemoveOrbs with the slot's color and size.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ClanChatOrbsTemplate : MonoBehaviour 
{
    public OrbManager.OrbColor type;
    public OrbManager.OrbSize size;
    public Image orbImage;
    public GameObject empty;
    public GameObject full;
    public Text value;
    public bool isDonate;
    public bool isFull;
    public bool showErrorMaxReach;
    public bool showError0Quantity;
    public bool showErrorNoDonations;
    public RebornButton button;
    public Material disabled;
    public int quantity;
    public List<Image> imagesToDecolorWhenIs0 = new List<Image>();

    public delegate void OnAddedOrbsToDonate (OrbManager.OrbColor type, OrbManager.OrbSize size);
    public event OnAddedOrbsToDonate OnAddedOrbs;

    public delegate void OnRemoveOrbsToDonate (OrbManager.OrbColor type, OrbManager.OrbSize size);
    public event OnRemoveOrbsToDonate OnRemoveOrbs;

    public const string NO_ORBS_AVAILABLE_ERROR = "NO_ORBS_AVAILABLE_ERROR";
    public const string NO_ORBS_DONATED_TO_REMOVE = "NO_ORBS_DONATED_TO_REMOVE";
    public const string REACH_MAX_DONATIONS = "REACH_MAX_DONATIONS";
    public const string ERROR_ORB_NOT_ENOUGH = "ERROR_ORB_NOT_ENOUGH";

    public void OnEnable()
    {
        button.OnClickEvent += OnButtonClicked;
    }

    public void OnDisable()
    {
        button.OnClickEvent -= OnButtonClicked;
    }

    public void Initialize(OrbManager.OrbColor _type, OrbManager.OrbSize _size)
    {
        type = _type;
        size = _size;
        // The sprite is looked up only for a real color and size; otherwise the image keeps its
        // current sprite.
        if(type != OrbManager.OrbColor.NONE && size != OrbManager.OrbSize.NONE)
            orbImage.sprite = OrbManager.Instance.GetSprite(_type, _size);
        empty.SetActive(false);
        full.SetActive(true);
        if(isDonate)
        {
            // Quantity is read from OrbManager by the key for this color and size. Zero sets the
            // not-enough flag and the disabled material.
            quantity = OrbManager.Instance.GetOrbQuantity(OrbManager.GetKey(_type, _size));
            if(quantity == 0)
            {
                DeActivate(true, false);
            }
            else
            {
                Activate();
            }
            value.text = string.Format("x{0}", quantity.ToString());
        }
        else
        {
            for (int i = 0; i < imagesToDecolorWhenIs0.Count; i++)
            {
                imagesToDecolorWhenIs0[i].material = null;
            }

            // In donated mode quantity must already be set on the component before Initialize,
            // since this branch reads it without loading it.
            if(quantity == 0)
            {
                Expired();
                return;
            }
            isFull = true;
            showErrorNoDonations = false;
            value.text = string.Format("x{0}", quantity.ToString());
        }
    }

    /// <summary>
    /// Clearing color, size and quantity here means a later click shows the no-donations error
    /// instead of raising OnRemoveOrbs.
    /// </summary>
    public void Expired()
    {
        empty.SetActive(true);
        full.SetActive(false);
        isFull = false;
        showErrorNoDonations = true;
        type = OrbManager.OrbColor.NONE;
        size = OrbManager.OrbSize.NONE;
        quantity = 0;
    }

    /// <summary>
    /// These flags decide which error a donate click shows, and the max-donations flag is checked
    /// first when both are set.
    /// </summary>
    public void DeActivate(bool _0capacityError, bool _maxDonationsError)
    {
        showErrorMaxReach = _maxDonationsError;
        showError0Quantity = _0capacityError;
        for (int i = 0; i < imagesToDecolorWhenIs0.Count; i++)
        {
            imagesToDecolorWhenIs0[i].material = disabled;
        }
    }

    public void Activate()
    {
        // An empty slot cannot be enabled: with quantity 0 it falls back to the not-enough state.
        if(quantity == 0)
        {
            DeActivate(true, false);
            return;
        }

        showErrorMaxReach = false;
        showError0Quantity = false;
        for (int i = 0; i < imagesToDecolorWhenIs0.Count; i++)
        {
            imagesToDecolorWhenIs0[i].material = null;
        }
    }

    private void OnButtonClicked(GameObject _source)
    {
        if(isDonate)
        {
            if(showErrorMaxReach)
            {
                ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(REACH_MAX_DONATIONS), true);
                return;
            }
            else if(showError0Quantity)
            {
                ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(ERROR_ORB_NOT_ENOUGH), true);
                return;
            }
            if(OnAddedOrbs != null)
                OnAddedOrbs(type, size);
        }
        else
        {
            if(showErrorNoDonations)
            {
                ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(NO_ORBS_DONATED_TO_REMOVE), true);
                return;
            }
            if(OnRemoveOrbs != null)
                OnRemoveOrbs(type, size);
        }
    }
}
