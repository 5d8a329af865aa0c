/*
 * Fills and animates one leaderboard row: name, ranking, score, reward slots and a background
 * color. The local player's row gets the player color; other rows alternate by ranking parity.
 * Clicking a row closes the options panel of every other active sibling row, then opens its own
 * unless it is the player's row. A second click on an open row just closes it. Both click handlers
 * do nothing while any tutorial is active. The reward animation is a coroutine that scales and
 * fades the rewards group in, after a delay based on the row's sibling position.
 */
using System.Collections;
using GeneraNeuron.Utils;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerRow : MonoBehaviour {

    [SerializeField] private Text m_playerName;
    [SerializeField] private Text m_score;
    [SerializeField] private Text m_ranking;
    [SerializeField] private Color m_zerbaStripe = Color.white;
    [SerializeField] private Color m_playerColor = Color.white;
    [SerializeField] private Image m_prizeDivider;
    [SerializeField] private MultiplayerRewardRow[] m_rewards;
    [SerializeField] private GameObject m_rowOptions;
    [SerializeField] private CanvasGroup m_rewardsGroup;

    /// <summary>
    /// Filled from the row's Image color on first setup, and used for rows with a positive odd
    /// ranking.
    /// </summary>
    private Color m_originalCol = Color.white;
    private string m_playerId;
    private Image m_bkgImage;
    private bool m_isSetup;
    private bool m_isPlayer;
    private bool m_animRewards;
    private Coroutine m_animCoroutine;

    public void Initialize(string playerId, string playerName, int ranking, int score,
                           ResourceTypes[] rewardTypes, int[] rewardAmounts,
                           bool isPlayer, bool anyPrizes, bool animRewards = false) {

        // Setup runs once and lazily, so the original background color is read before any later
        // Initialize overwrites it.
        if (!m_isSetup) { Setup(); }
        m_animRewards = animRewards;
        m_playerId = playerId;
        m_playerName.text = playerName;
        m_ranking.text = ranking.ToString();
        m_score.text = score.ToString();
        m_prizeDivider.enabled = anyPrizes;
        m_isPlayer = isPlayer;

        // The reward count is zero if either array is null, otherwise the shorter length: 3 types
        // with 2 amounts show 2 rewards. Slots beyond this count are hidden, and rewards beyond
        // m_rewards.Length are ignored.
        int rewardsAmount = rewardTypes != null && rewardAmounts != null ? rewardTypes.Length : 0;
        if (rewardsAmount > 0 && rewardTypes.Length != rewardAmounts.Length) {
            rewardsAmount = Mathf.RoundToInt(Mathf.Min(rewardTypes.Length, rewardAmounts.Length));
        }
        for (int i = 0; i < m_rewards.Length; ++i) {
            m_rewards[i].gameObject.SetActive(i < rewardsAmount);
            if (i < rewardsAmount) {
                m_rewards[i].Initialize(rewardTypes[i], rewardAmounts[i]);
            }
        }

        if (isPlayer) {
            m_bkgImage.color = m_playerColor;
        }
        else {
            // Rankings of zero, even or negative values take the stripe color: ranking 2 gives 0
            // and ranking -3 gives -1, both <= 0. Positive odd rankings such as 3 keep the
            // original color.
            m_bkgImage.color = ((ranking % 2) <= 0) ?
                               m_zerbaStripe : m_originalCol;
        }

        // Without prizes or without an animation request, the group is forced to full alpha and
        // scale and any running animation is stopped, so a reused row is not left faded.
        if (anyPrizes && animRewards) {
            m_animCoroutine = StartCoroutine(AnimRewards());
        }
        else {
            ResetAnim();
        }
    }

    public void OnRowClick() {
        if (Tutorial.Instance != null && Tutorial.Instance.IsSomeTutorialActive()) {
            return;
        }
        if (m_rowOptions.activeSelf) {
            CloseRowOptions();
            return;
        }
        // Only active siblings that carry a MultiplayerRow are closed; any other children of the
        // parent are skipped.
        Transform rowParent = this.transform.parent;
        for (int i = 0; i < rowParent.childCount; ++i) {
            Transform child = rowParent.GetChild(i);
            if (child.gameObject.activeSelf) {
                MultiplayerRow associatedRow = child.GetComponent<MultiplayerRow>();
                if (associatedRow != null && associatedRow != this) {
                    associatedRow.CloseRowOptions();
                }
            }
        }

        if (!m_isPlayer) {
            OpenRowOptions();
        }
    }

    public void OnVisitCityButton() {
        if (Tutorial.Instance != null && Tutorial.Instance.IsSomeTutorialActive()) {
            return;
        }
        // Uses the player id stored by the last Initialize and passes the fixed string "MPDetail".
        VisitCityManager.instance.VisitCity(m_playerId, "MPDetail");
    }

    public void CloseRowOptions() {
        this.m_rowOptions.SetActive(false);
    }

    public void OpenRowOptions() {
        this.m_rowOptions.SetActive(true);
    }

    private void Setup() {
        m_isSetup = true;
        m_bkgImage = GetComponent<Image>();
        m_originalCol = m_bkgImage.color;
    }

    private void ResetAnim() {
        m_rewardsGroup.alpha = 1f;
        m_rewardsGroup.transform.localScale = Vector3.one;
        if (m_animCoroutine != null) {
            StopCoroutine(m_animCoroutine);
        }
    }

    private IEnumerator AnimRewards() {
        Transform trans = m_rewardsGroup.transform;
        int index = this.transform.GetSiblingIndex();
        // Rows after sibling index 6 use a shorter step. Index 4 waits 4 * 0.175 = 0.7 s, while
        // index 10 waits 10 * 0.05 = 0.5 s.
        float indexDelay = index > 6 ? 0.05f : 0.175f;
        float delay = index * indexDelay;
        float duration = 0.5f;
        float fadeTime = 0.5f;
        float t = 0f;
        float minScale = 0.25f;
        m_rewardsGroup.alpha = 0f;
        trans.localScale = new Vector3(minScale, minScale, minScale);

        // The real-time wait and the unscaled delta keep the animation running even when
        // Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(delay);

        while (t < duration) {
            t += Time.unscaledDeltaTime;
            // Scale eases from 0.25 to 1 along a bounce-out curve over 0.5 s. Alpha reaches 1 at
            // half that time, t = 0.25 s, because duration * fadeTime = 0.25.
            float scale = (CurveUtils.ApplyCurve(CurveUtils.CurveType.kBounceOut,
                            Mathf.Clamp01(t / duration)) * (1f - minScale)) + minScale;
            float alpha = Mathf.Clamp01(t / (duration * fadeTime));
            trans.localScale = new Vector3(scale, scale, scale);
            m_rewardsGroup.alpha = alpha;
            yield return null;
        }
        m_rewardsGroup.alpha = 1f;
        trans.localScale = Vector3.one;
    }

}
