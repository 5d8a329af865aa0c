/*
 * Developer window for starting a dummy combat and replaying the last one. Open fills the scene
 * and trap dropdowns and clones one fighter card per game fighter. It also loads the last saved
 * combat result. The combat button collects the selected cards, builds a dummy match from the
 * chosen scene and trap preset, and enters the combat scene. Close destroys the cloned cards and
 * their thumbnails.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DummyBattleDevelopmentWindow : MonoBehaviour
{
    public Dropdown sceneDropdown;
    public Dropdown trapsDropdown;
    public Button closeButton;
    public Button toCombatButton;
    public Button lastCombatReplayButton;
    
    public string[] scenes;
    public ScenarioTrapPreset[] trapPresets;

    public DummyBattleDevelopmentFighterInfo fighterInfoTemplate;

    public Image sceneImage;

    private MatchResult lastCombatResult;

    /// <summary>
    /// Holds the cards cloned by Open, so Close can destroy them and their thumbnails.
    /// </summary>
    private List<DummyBattleDevelopmentFighterInfo> garbage = new List<DummyBattleDevelopmentFighterInfo>();

    void OnEnable()
    {
        this.sceneDropdown.onValueChanged.AddListener(this.SceneDropdownChanged);
        this.trapsDropdown.onValueChanged.AddListener(this.TrapsDropdownChanged);
        this.closeButton.onClick.AddListener(this.CloseButtonClicked);
        this.toCombatButton.onClick.AddListener(this.ToCombatButtonClicked);
        this.lastCombatReplayButton.onClick.AddListener(this.ToLastCombatReplayClicked);
    }

    void OnDisable()
    {
        this.sceneDropdown.onValueChanged.RemoveListener(this.SceneDropdownChanged);
        this.trapsDropdown.onValueChanged.RemoveListener(this.TrapsDropdownChanged);
        this.closeButton.onClick.RemoveListener(this.CloseButtonClicked);
        this.toCombatButton.onClick.RemoveListener(this.ToCombatButtonClicked);
        this.lastCombatReplayButton.onClick.RemoveListener(this.ToLastCombatReplayClicked);
    }

    public void Open()
    {
        this.gameObject.SetActive(true);

        var scenesData = new List<string>();
        scenesData.AddRange(scenes);
        this.sceneDropdown.ClearOptions();
        this.sceneDropdown.AddOptions(scenesData);

        List<string> pressetsData;
        // "None" sits at index 0, which shifts every preset down by one in the dropdown;
        // ToCombatButtonClicked subtracts 1 to undo this.
        pressetsData = new List<string>() {"None"};
        foreach (var preset in trapPresets)
        {
            pressetsData.Add(preset.name);
        }
        this.trapsDropdown.ClearOptions();
        this.trapsDropdown.AddOptions(pressetsData);

        // The template is active only while it is being cloned, so the clones start active. It is
        // turned off afterwards, so FindObjectsOfType elsewhere does not count it as a card.
        this.fighterInfoTemplate.gameObject.SetActive(true);
        foreach (var fighter in GameFSM.gameData.fighters)
        {
            var info = UnityEngine.Object.Instantiate(fighterInfoTemplate);
            info.Initialize(fighter);
            // Passing false keeps each clone's local layout values when it is placed under the
            // template's parent.
            info.transform.SetParent(fighterInfoTemplate.transform.parent, false);
            this.garbage.Add(info);
        }
        this.fighterInfoTemplate.gameObject.SetActive(false);

        // Called directly so the preview image matches the scene selected at the start.
        this.SceneDropdownChanged(this.sceneDropdown.value);

        this.lastCombatResult = LocalSaveGame<MatchResult>.Load("DevelopmentLastCombatResultMatchResult", GameFSM.Instance.writeMode);
        if (this.lastCombatResult == null)
        {
            // Replay is enabled only when a saved result was found.
            this.lastCombatReplayButton.interactable = false;
        }
        else
        {
            this.lastCombatReplayButton.interactable = true;
        }
    }

    private void Close()
    {
        this.gameObject.SetActive(false);

        foreach (var fighter in garbage)
        {
            fighter.thumbnail.DestroyThumbnail();
            Destroy(fighter.gameObject);
        }
        this.garbage.Clear();
    }

    private void SceneDropdownChanged(int _newIndex)
    {
        var selectedScene = scenes[_newIndex];
        var sceneInfo = ScenesInfo.Instance.GetSceneInfo(selectedScene);
        // Scenes with no registered info keep the previous preview sprite.
        if (sceneInfo != null)
        {
            this.sceneImage.sprite = sceneInfo.sceneSprite;
        }
    }

    private void TrapsDropdownChanged(int _newIndex)
    {
        
    }

    private void CloseButtonClicked()
    {
        Close();
    }

    private void ToCombatButtonClicked()
    {
        var selectedScene = scenes[this.sceneDropdown.value];
        ScenarioTrapPreset selectedTrapPresset = null;
        if (this.trapsDropdown.value != 0)
        {
            // Dropdown value 2 maps to trapPresets[1]; value 0 means no preset, and the preset
            // stays null.
            selectedTrapPresset = trapPresets[this.trapsDropdown.value-1];
        }

        var fighters = new List<FighterData>();
        // Only active cards are found, so the hidden template is excluded. The fighters list
        // follows the order in which Unity returns the objects.
        var fighterPanels = FindObjectsOfType<DummyBattleDevelopmentFighterInfo>();
        foreach (var fighter in fighterPanels)
        {
            if (fighter.selected)
            {
                fighters.Add(fighter.fighter);
            }
        }

        var match = MatchsFactory.Instance.GenerateDummyMatch(selectedScene, selectedTrapPresset, fighters);
        // The GameFSM is configured before the scene changes.
        DeveloperMenu.instance.ConfigureGameFSMBeforeExitting();
        GameFSM.Instance.GoToCombatScene(match, false);
    }

    private void ToLastCombatReplayClicked()
    {
        GameFSM.Instance.GoToCombatReplay(lastCombatResult);
    }
}
