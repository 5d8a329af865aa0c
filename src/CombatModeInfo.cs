/*
 * Sets up the match-mode banner shown before combat. It writes the localized mode name and logo,
 * shows accumulative chained-match progress when there is one, and rewrites the label with the
 * round number for round modes. It can then play the intro animation. The fixed durations let
 * callers time the in and out animations.
 */
using GladiatorManager.Enums;
using UnityEngine;
using UnityEngine.UI;

public class CombatModeInfo : MonoBehaviour
{
    public const string IN_STATE_NAME = "IntroAnimationIn";
    public const string OUT_STATE_NAME = "IntroAnimationOut";
    private static readonly string ROUND_KEY = "_ROUND";

    public Image matchModeLogo;
    public Text matchModeLabel;
    public GameObject chainedMatchProgress;
    public Animator logoAnimator;
    public ChainedModule chainedModule;
    

    public void Initialize(MatchSnapshot _match, bool _withAnimation, SerializableChainedMatch _chainedMatch = null, int _stageIndex = 0)
    {
        matchModeLabel.text = BaseMatch.GetLocalizedMatchMode(_match.mode);
        matchModeLabel.ArabicFix();

        Sprite sprite = BaseMatch.LoadMatchModeLogo(_match.mode);
        if (sprite != null)
        {
            matchModeLogo.gameObject.SetActive(true);
            matchModeLogo.sprite = sprite;
        }
        else
        {
            matchModeLogo.gameObject.SetActive(false);
        }

        // Progress is shown only for ACCUMULATIVE chains; any other chain type, or no chain, hides
        // it.
        if (_chainedMatch == null || _chainedMatch.chainedType != ChainedMatchTypes.ACCUMULATIVE)
        {
            chainedMatchProgress.gameObject.SetActive(false);
        }
        else
        {
            int roundIndex = 0;
            if (_match.mode == MatchMode.ROUNDS)
            {
                // Only ROUNDS mode passes the live round index; every other mode passes 0.
                roundIndex = CombatManager.Instance.RoundIndex;
            }
            var liveEventData = GameFSM.gameData.GetLiveEventData(_match.liveEventId);
            chainedModule.Initialize(_chainedMatch, _stageIndex, roundIndex,false, liveEventData.playerHqLevelWhenJoined);
        }


        if(_match.mode == MatchMode.ROUNDS || _match.mode == MatchMode.ROUNDS_SURVIVAL)
        {
            // RoundIndex starts at 0, so index 1 with maxRounds 5 gives the text after ROUND_KEY
            // followed by "2/5".
            int currentRound = CombatManager.Instance.RoundIndex + 1;
            int maxRounds = _match.maxRounds;
            matchModeLabel.text = string.Format("{0} {1}/{2}", RebornLocalization.Get(ROUND_KEY), currentRound, maxRounds);
            matchModeLabel.ArabicFix();
        }
        else if(_match.mode == MatchMode.ROUNDS_HORDE)
        {
            int currentRound = CombatManager.Instance.RoundIndex + 1;            
            // Horde mode appends the round number to the mode name instead of replacing the label.
            matchModeLabel.text += string.Format(" {0}",  currentRound);
            matchModeLabel.ArabicFix();
        }
        if (_withAnimation)
        {
            InAnimation();
        }
    }

    public void OutAnimation()
    {
        logoAnimator.Play(OUT_STATE_NAME);
    }

    public void InAnimation()
    {
        logoAnimator.Play(IN_STATE_NAME);
    }

    public float GetEnterAnimationTime()
    {
        return 2.25f; //Hardcoded Time as found in the animation
    }

    public float GetOutAnimationTime()
    {
        return 0.2f; //Hardcoded Time as found in the animation
    }

    public bool CanBeToggled(MatchSnapshot _matchSnapshot)
    {
        // Single-player event matches return true in any mode; other matches return true only in
        // the three round modes.
        if (_matchSnapshot.type == MatchTypes.SINGLE_PLAYER_EVENT)
            return true;
        return _matchSnapshot.mode == MatchMode.ROUNDS || _matchSnapshot.mode == MatchMode.ROUNDS_SURVIVAL || _matchSnapshot.mode == MatchMode.ROUNDS_HORDE;
    }
}
