/*
 * Shows the outcome of a GameSparks LogEventResponse in one popup with four panels: add success,
 * add error, delete success and delete failure. Each Open overload activates the window and picks
 * panels from HasErrors or the passed flags. On an error, the response text goes into the matching
 * message label. The accept button calls Close, which hides the window and resets all four panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class OfferConfiguratorResponseWindow : MonoBehaviour
{
    public RebornButton acceptButton;
    public GameObject succes;
    public GameObject error;
    public GameObject deleteSucces;
    public GameObject deleteFailed;
    public Text errorMsg;
    public Text deleteErrorMsg;
    public InputField id;
    public InputField csv;
    public void OnEnable()
    {
        acceptButton.OnClickEvent += OnAcceptButtonClicked;
    }

    public void OnDisable()
    {
        acceptButton.OnClickEvent -= OnAcceptButtonClicked;
    }

    public void Open(GameSparks.Api.Responses.LogEventResponse _response, bool isOffer)
    {
        gameObject.SetActive(true);
        // The delete panels are cleared first so an earlier delete result does not show alongside
        // this one.
        deleteSucces.SetActive(false);
        deleteFailed.SetActive(false);
        string resp = _response.JSONString;
        if (!_response.HasErrors)
        {
            // For offers, the insertedDocId from ScriptData is copied into the id field.
            if (isOffer)
            {
                string offerId = _response.ScriptData.GetString("insertedDocId");
                id.text = offerId;
            }
            succes.SetActive(true);
            error.SetActive(false);
           
        }
        else
        {
            succes.SetActive(false);
            error.SetActive(true);
            errorMsg.text = _response.ToString();
        }
    }

    /// <summary>
    /// This overload handles delete responses; isFromDelete and isOffer only select it and are not
    /// read.
    /// </summary>
    public void Open(GameSparks.Api.Responses.LogEventResponse _response, bool isFromDelete,bool isOffer)
    {
        gameObject.SetActive(true);
        succes.SetActive(false);
        error.SetActive(false);
        string resp = _response.JSONString;
        if (!_response.HasErrors)
        {
            string offerId = _response.ScriptData.GetString("insertedDocId");


            deleteSucces.SetActive(true);
            deleteFailed.SetActive(false);
        }
        else
        {
            deleteSucces.SetActive(false);
            deleteFailed.SetActive(true);
            deleteErrorMsg.text = _response.ToString();
        }

    }

    public void Open(bool _deleted,bool _success)
    {
        // Nothing happens when _deleted is false, and the panel not chosen keeps its current state
        // until Close.
        if (_deleted)
        {
            gameObject.SetActive(true);
            if (_success)
            {
                deleteSucces.SetActive(true);
            }
            else
            {
                deleteFailed.SetActive(true);
            }

        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
        // Resetting every panel here lets the next Open start with all panels hidden.
        deleteFailed.SetActive(false);
        deleteSucces.SetActive(false);
        succes.SetActive(false);
        error.SetActive(false);
    }

    private void OnAcceptButtonClicked(GameObject _source)
    {
        Close();
    }
}
