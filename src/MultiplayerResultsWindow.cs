/*
 * Lists match results for the player, either only the newly arrived results with the fame change
 * they caused, or the stored results log. Each result becomes a row cloned from a template and
 * placed right after the matching separator. Rows are tracked so Close, which also runs when the
 * application pauses, can close and destroy them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Facebook.Unity;
using Firebase.Messaging;

public class MultiplayerResultsWindow : GFFWindow
{
    public Transform newResultsSeparator;

    public Transform oldResultsSeparator;

    public Text currentFameLabel;

    public Text fameDifferenceLabel;

    public MultiplayerResultInfo multiplayerResultInfoTemplate;

    /// <summary>
    /// Rows created since the last Close, used for teardown and to limit forced thumbnail refreshes
    /// to the first two rows.
    /// </summary>
    private List<MultiplayerResultInfo> garbage = new List<MultiplayerResultInfo>();

    public ScrollRect scroll;

    public GameObject fameParent;

    public GameObject noResultsError;

    public Color positiveFameColor = Color.green;

    public Color negativeFameColor = Color.red;

    /// <summary>
    /// With new results the controller processes them and returns the summed fame change, so the
    /// HUD fame is refreshed afterwards. Otherwise the saved log is listed. The scroll is then set
    /// to the top.
    /// </summary>
    public void Open(bool _newResults)
    {
        base.Open();

        List<MatchResultSummary> _results = new List<MatchResultSummary>();
        List<MatchResultSummary> _oldResults = new List<MatchResultSummary>();

        MultiplayerEventsController _controller = MultiplayerEventsController.Instance;

        if (_newResults)
        {
            if (_controller.ThereAreNewMatchResults())
            {
                noResultsError.gameObject.SetActive(false);

                int _fameChanges = 0;
                _results = _controller.ProcessAndRetrieveNewMultiplayerResults(true, out _oldResults, out _fameChanges);
                CityHud.Instance.RefreshFame();

                InstanceMatchResultsInfoRows(newResultsSeparator, _results, true);
                newResultsSeparator.gameObject.SetActive(true);
                oldResultsSeparator.gameObject.SetActive(false);

                fameDifferenceLabel.gameObject.SetActive(true);

                int _fame = GameFSM.userSaveGame.GetUserInfo().GetFame(false);
                currentFameLabel.text = _fame.ToString();
                fameParent.gameObject.SetActive(true);

                if (_fameChanges != 0)
                {
                    // Sign and colour follow the total change. For example, -8 shows "-8" in the
                    // negative colour and 15 shows "+15" in the positive one; zero hides the
                    // label.
                    fameDifferenceLabel.text = _fameChanges <= 0 ? _fameChanges.ToString() : string.Format("+{0}", _fameChanges);
                    fameDifferenceLabel.color = _fameChanges <= 0 ? negativeFameColor : positiveFameColor;
                    fameDifferenceLabel.gameObject.SetActive(true);
                }
                else
                {
                    fameDifferenceLabel.gameObject.SetActive(false);
                }
            }
            else
            {
                noResultsError.gameObject.SetActive(true);
            }
        }
        else
        {
            if (_newResults == false)
            {
                fameParent.gameObject.SetActive(false);
                _oldResults = GameFSM.gameData.GetMatchResultsLog();
                InstanceMatchResultsInfoRows(oldResultsSeparator, _oldResults, false);
                newResultsSeparator.gameObject.SetActive(false);
                oldResultsSeparator.gameObject.SetActive(true);
                if (_oldResults.Count > 0)
                {
                    noResultsError.gameObject.SetActive(false);
                }
                else
                {
                    noResultsError.gameObject.SetActive(true);
                }
            }
        }

        scroll.normalizedPosition = new Vector2(1, 1.0001f);
    }

    /// <summary>
    /// Rows go right after the separator in list order: with the separator at index 4, results land
    /// at 5, 6, 7 and so on. The template is active only while it is cloned. The count check covers
    /// all rows made since the last Close, so only the first two rows force a thumbnail refresh and
    /// start loading their details.
    /// </summary>
    private void InstanceMatchResultsInfoRows(Transform _separator, List<MatchResultSummary> _results, bool _showFame)
    {
        int _separatorIdx = _separator.GetSiblingIndex();

        multiplayerResultInfoTemplate.gameObject.SetActive(true);
        for (int i = 0; i < _results.Count; i++)
        {
            int _siblingIdx = _separatorIdx + 1 + i;
            MultiplayerResultInfo _info = GameObject.Instantiate(multiplayerResultInfoTemplate);
            _info.name = string.Format("Attacker: {0} Defender:{1} Date:{2}", _results[i].attacker.playerId, _results[i].defender.playerId, _results[i].matchDate.ToString());
            _info.Initialize(_results[i], _showFame);
            _info.transform.SetParent(multiplayerResultInfoTemplate.transform.parent, false);
            _info.transform.SetSiblingIndex(_siblingIdx);
            if (garbage.Count < 2)
            {
                _info.thumbnailParentAutoHide.ForceRefresh();
            }
            garbage.Add(_info);
        }
        multiplayerResultInfoTemplate.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each row's Close runs before it is destroyed, so thumbnails and handlers are torn down
    /// first.
    /// </summary>
    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        for (int i = 0; i < garbage.Count; i++)
        {
            garbage[i].Close();
            Destroy(garbage[i].gameObject);
        }
        garbage.Clear();
    }

    /// <summary>
    /// Pausing the application closes the window without animation, destroying all rows.
    /// </summary>
    void OnApplicationPause(bool _paused)
    {
        if (_paused)
        {
            Close(false);
        }
    }

    private void SortResults(List<MatchResultSummary> _results)
    {

    }
}
