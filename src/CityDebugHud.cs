/*
 * Shows a debug overlay only when the developer menu or a debug build is on and video mode is off.
 * Each frame it shows the save-upload state as a coloured marker and a countdown. It also has
 * buttons to hide itself, force a save, visit the player's city, or open a fighter's evolution
 * window.
 */
using DataModel;
using UnityEngine;
using UnityEngine.UI;

public class CityDebugHud : MonoBehaviour
{
    public Image mustUploadImage;
    public Text timeToUploadSeconds;
    public Button hidePannelButton;
    public Button saveButton;

    private void Awake()
    {
        // The overlay is destroyed when neither the developer menu nor a debug build is on, or
        // whenever video mode is on. The return stops the button listeners from being added.
        if((!DeveloperMenu.DeveloperMenuEnabled && !Debug.isDebugBuild) ||
            DeveloperMenu.VideoMode)
        {
            Destroy(gameObject);
            return;
        }

        hidePannelButton.onClick.AddListener(() => { gameObject.SetActive(false);});

        saveButton.onClick.AddListener(() => {SaveGameManager.Instance.SaveGame(); });
    }

    void Update()
    {
        if (SaveGameManager.Instance != null)
        {
            var timeToUpload = SaveGameManager.Instance.SecondsLeftToUpload;
            bool instantUpload = timeToUpload <= 0;
            bool uploadPending = SaveGameManager.Instance.IsStampModified();
            bool isUploading = SaveGameManager.Instance.IsUploading;
            // Yellow means the upload is pending but the countdown is still running. Green means
            // it is pending and the countdown has reached zero. Red means nothing is pending.
            if(uploadPending && !instantUpload)
            {
                mustUploadImage.color = Color.yellow;
            }else if(uploadPending && instantUpload)
            {
                mustUploadImage.color = Color.green;
            }
            else
            {
                mustUploadImage.color = Color.red;
            }

            // Because "#" drops leading zeros, 3.5 shows as "3.500" and 0.25 as ".250".
            timeToUploadSeconds.text = (isUploading ? "UPLOADING...." : $"{timeToUpload.ToString("##.000")}s");

        }
    }

    public void TestVisitCity()
    {
        VisitCityManager.instance.VisitMyCityAsSpectator();
    }

    /// <summary>
    /// Values 0 to 3 pick a fighter type, and any other value keeps SWORD_SHIELD. The first city
    /// fighter of that type gets its evolution window opened, and nothing happens if none matches.
    /// </summary>
    public void OpenEvolutionWindows(int type)
    {
        var fighterType = FighterTypes.SWORD_SHIELD;
        switch(type)
        {
            case 0: fighterType = FighterTypes.SWORD_SHIELD; break;
            case 1: fighterType = FighterTypes.DUAL_WEAPON; break;
            case 2: fighterType = FighterTypes.TWO_HANDED; break;
            case 3: fighterType = FighterTypes.SPEAR; break;
        }

        CityFighter city = null;
        foreach(var cityFighter in CityManager.Instance.GetAllFighters())
        {
            if(cityFighter.Data.type == fighterType)
            {
                city = cityFighter;
                break;
            }
        }
        if (city != null)
        {
            CityHud.Instance.FighterWindow.OpenEvolution(city);
        }
    }
}
