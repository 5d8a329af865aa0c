/*
 * Places a campaign boss's model at an anchor on the map and shows its dialog. CreateBoss finds
 * the enemy position flagged as boss and starts an asynchronous load. Its callback parents the
 * model under bossAnchor and then calls the supplied callback. Update closes the open dialog on a
 * left mouse press, and OnDisable destroys the spawned model.
 */
using GladiatorManager.Enums;
using UnityEngine;

public class MapBossInfo : MonoBehaviour
{
    public BaseMatch Match { get; private set; }
    public Transform bossAnchor;
    public string bossDialogKey;

    CityFighter cityfighter;
    BossDialog currentDialog;

    /// <summary>
    /// Returns true only when a boss preset is found and loading starts; cityfighter stays null
    /// until the load callback runs. Match is set for any campaign match, even when false is
    /// returned because the mode is not BOSS or no position is flagged.
    /// </summary>
    public bool CreateBoss(BaseMatch _match, System.Action _fighterLoadedCallback)
    {
        if (_match.type == MatchTypes.MISSION_CAMPAIGN)
        {
            Match = _match;

            // Get the boss
            FighterPresetSO bossPreset = null;
            CampaignMatch match = _match as CampaignMatch;
            if (match.mode == CombatMode.BOSS)
            {
                DefaultCombatMode cm = match.combatModeSO as DefaultCombatMode;
                foreach (var pos in cm.enemiesPreset.fighterPositions)
                {
                    // The first position flagged as boss wins.
                    if (pos.isBoss)
                    {
                        bossPreset = pos.fighterPreset;
                        break;
                    }
                }
            }

            if (bossPreset != null)
            {
                // Create the boss form the preset
                FighterData bossFighterData = FighterManager.Instance.GenerateAIFighterData(bossPreset.type, 0, 0, false, 1, bossPreset);
                FighterManager.Instance.InstantiateAsyncFighter(bossFighterData.id, bossFighterData, true, true, (GameObject _newFighter, FighterData _fighterData) =>
                {
                    cityfighter = _newFighter.GetComponent<CityFighter>();
                    _newFighter.transform.SetParent(bossAnchor);
                    _newFighter.transform.localPosition = Vector3.zero;
                    _newFighter.transform.localRotation = Quaternion.identity;
                    // The anchor's local space positions, rotates and scales the model, here to
                    // 0.7 of the anchor.
                    _newFighter.transform.localScale = Vector3.one * 0.7f;

                    _fighterLoadedCallback();
                }, null, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY);

                return true;
            }

            return false;
        }

        return false;
    }

    public void ShowDialog()
    {
        currentDialog = MapHud.Instance.ShowDialog(bossDialogKey, cityfighter);
    }

    void OnDisable()
    {
        if (cityfighter != null)
        {
            Destroy(cityfighter.gameObject);
        }
    }

    void Update()
    {
        if (currentDialog != null)
        {
            // Clearing currentDialog afterwards makes only the first click close the dialog and
            // play the animation.
            if (Input.GetMouseButtonDown(0))
            {
                currentDialog.Close();
                if (cityfighter != null)
                {
                    cityfighter.LevelUpAnimation();
                }
                currentDialog = null;
            }
        }
    }

    // In game gizmos 
    void OnDrawGizmos()
    {
        if (bossAnchor != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(bossAnchor.position, this.transform.position);
        }
    }
}
