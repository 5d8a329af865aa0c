/*
 * Fills the last-war result panel from a finished war's ClanWarsData. It works out which side is
 * the player's clan, scales the token rewards by the outcome, and sets the victory, defeat or draw
 * banner. It then splits the server's XP and fame totals into a base part and a bonus part for the
 * progress texts. The score header is handed to the shared ClanWarsScore through
 * InitializePastWarScore. The orientation test compares only the first team's id with the current
 * clan, so any other id is treated as the second team.
 */
using Reborn;
using UnityEngine;
using UnityEngine.UI;

public class ClanWarsLastWarInfoSection : MonoBehaviour
{
    /// <summary>
    /// Extra XP credited on a draw: it is added to the shown XP bonus and taken off the shown
    /// earned XP.
    /// </summary>
    public const int DRAW_XP_REWARD = 25;

    public ClanWarsScore score;

    public Text resultText;

    public Text bronzeRewardText, silverRewardText, goldRewardText, parksRewardsText;
    public Text userClanFameEarned;
    public Text userClanExpEarned;

    public Text bonusXpText;

    public Color winnerColor, loseColor;

    /// <summary>
    /// Winning XP text. Current total XP / total XP possible
    /// </summary>
    public Text currentTotalExp;

    /// <summary>
    /// Winning XP text. current XP earned
    /// </summary>
    public Text currentExpEarned;

    /// <summary>
    /// Winning XP text. current xp bonus earned
    /// </summary>
    public Text currentWinningBonusExpEarned;

    /// <summary>
    /// Winning FAME text. Current total FAME / total FAME possible
    /// </summary>
    public Text currentTotalFame;

    /// <summary>
    /// Winning FAME text. current FAME earned
    /// </summary>
    public Text currentFameEarned;

    /// <summary>
    /// Winning FAME text. current FAME bonus earned
    /// </summary>
    public Text currentWinningBonusFameEarned;

    public void Initialize(ClanWarsData _data)
    {
        ClanWarDetails.WarTeamData myTeam = new ClanWarDetails.WarTeamData();
        ClanWarDetails.WarTeamData enemyTeam = new ClanWarDetails.WarTeamData();

        // The data holds two teams keyed by true and false; when the first team's id is not the
        // current clan's, the player is taken to be the second team.
        if (_data.GetTeamData(true).teamId == Clan.Current.teamId)
        {
            myTeam = _data.GetTeamData(true);
            enemyTeam = _data.GetTeamData(false);
        }
        else
        {
            enemyTeam = _data.GetTeamData(true);
            myTeam = _data.GetTeamData(false);
        }

        int bronze = _data.GetWinningResources(ResourceTypes.TOKEN_MULTIPLAYER_WOOD);
        int silver = _data.GetWinningResources(ResourceTypes.TOKEN_MULTIPLAYER_SILVER);
        int gold = _data.GetWinningResources(ResourceTypes.TOKEN_MULTIPLAYER_GOLD);

        // Loss and draw rewards are scaled and then rounded up, so a fractional amount never
        // shows. If the share were 0.5, 7 tokens would show as 4. A win keeps the full amounts.
        if (myTeam.warPoints < enemyTeam.warPoints)
        {
            bronze = Mathf.CeilToInt(bronze * ClanWarsManager.PERCENTAGE_OF_REWARD_WHEN_LOSS);
            silver = Mathf.CeilToInt(silver * ClanWarsManager.PERCENTAGE_OF_REWARD_WHEN_LOSS);
            gold = Mathf.CeilToInt(gold * ClanWarsManager.PERCENTAGE_OF_REWARD_WHEN_LOSS);
        }
        else if (myTeam.warPoints == enemyTeam.warPoints)
        {
            bronze = Mathf.CeilToInt(bronze * ClanWarsManager.PERCENTAGE_OF_REWARD_WHEN_DRAW);
            silver = Mathf.CeilToInt(silver * ClanWarsManager.PERCENTAGE_OF_REWARD_WHEN_DRAW);
            gold = Mathf.CeilToInt(gold * ClanWarsManager.PERCENTAGE_OF_REWARD_WHEN_DRAW);
        }

        bronzeRewardText.text = bronze.ToString();
        silverRewardText.text = silver.ToString();
        goldRewardText.text = gold.ToString();

        score.InitializePastWarScore(_data);

        // Only strictly more points count as a win; equal points reach the draw branch below.
        bool win = myTeam.warPoints > enemyTeam.warPoints;

        int bonusXP = 0;
        if (win)
        {
            resultText.text = RebornLocalization.Get("_VICTORY");
            RebornLocalizationExt.ArabicFix(resultText);

            bonusXpText.text = RebornLocalization.Get("VICTORY_BONUS");
            RebornLocalizationExt.ArabicFix(bonusXpText);

            resultText.color = winnerColor;
        }
        else if (myTeam.warPoints < enemyTeam.warPoints)
        {
            resultText.text = RebornLocalization.Get("_DEFEAT");
            RebornLocalizationExt.ArabicFix(resultText);

            bonusXpText.text= RebornLocalization.Get("VICTORY_BONUS");
            RebornLocalizationExt.ArabicFix(bonusXpText);

            resultText.color = loseColor;
        }
        else
        {
            resultText.text = RebornLocalization.Get("_DRAW");
            RebornLocalizationExt.ArabicFix(resultText);

            bonusXpText.text= RebornLocalization.Get("DRAW_BONUS");
            RebornLocalizationExt.ArabicFix(bonusXpText);

            resultText.color = loseColor;

            bonusXP = DRAW_XP_REWARD;
        }

        //server send xp with bonus calculate, we need calculate  the bonus to show in the current expo bar
        int serverXP = _data.serverDetails.xp;
        int serverFame = _data.serverDetails.fame;
        int calculatedFame = serverFame;
        int fameBonus = 0;
        int xpBonus = 0;
        int calculatedXP = serverXP;

        if (win)
        {
            //server always send 150% so divide it to get 100% calculated
            calculatedFame = (int)((serverFame * 100) / 150f);
            // Example: serverFame 300 gives calculatedFame 200 and fameBonus 100. The float result
            // is truncated, so 301 gives 200 and a bonus of 101.
            fameBonus = serverFame - calculatedFame;

            // The win XP bonus is a fixed manager constant subtracted from the server XP, not a
            // ratio as with fame.
            xpBonus = ClanWarsManager.WINNING_XP_BONUS;
            calculatedXP = serverXP - xpBonus;
        }

        // On a draw xpBonus is still 0 here and becomes DRAW_XP_REWARD. On a loss both bonuses
        // stay 0, so both bonus texts read "0".
        xpBonus = xpBonus + bonusXP;

        userClanFameEarned.text = _data.GetWinningFame().ToString();
        userClanExpEarned.text = _data.GetWinningXP().ToString();

        // On a draw the draw XP is also taken off the earned part, so server XP 100 shows as
        // "75/max" next to "+25".
        currentExpEarned.text = string.Format("{0}/{1}", (calculatedXP - bonusXP).ToString(), _data.serverDetails.extraData.maxXP.ToString());
        currentFameEarned.text = string.Format("{0}/{1}", calculatedFame.ToString(), _data.serverDetails.extraData.maxFame.ToString());

        if (xpBonus > 0)
            currentWinningBonusExpEarned.text = string.Format("+{0}", xpBonus.ToString());
        else
            currentWinningBonusExpEarned.text = "0";

        // The fame bonus is shown as the multiplier constant, not as an amount, and only when the
        // split above left a positive remainder. Server fame 1 gives calculated 0 and bonus 1, so
        // it shows; server fame 0 shows "0".
        if (fameBonus > 0)
            currentWinningBonusFameEarned.text = string.Format("x{0}", ClanWarsManager.WINNING_FAME_MULTIPLIER_BONUS.ToString());
        else
            currentWinningBonusFameEarned.text = "0";

        // The totals show the raw server values, bonuses included.
        currentTotalExp.text = string.Format("{0}", serverXP.ToString());
        currentTotalFame.text = string.Format("{0}", serverFame.ToString());
    }
}
