/*
 * Records a finished match: the winner and loser identities, per-round results keyed by fighter
 * id, fame totals, the match snapshot, reward registries and optional replay info. Attacker and
 * defender lookups treat the snapshot's playerInfo as attacker and enemyInfo as defender, and
 * compare their ids with winner or loser to choose the matching round dictionary or snapshot
 * entry. Rewards are stored in saveable form and turned into a RewardsRegistry on first access,
 * then cached. IAmTheWinner and GetRoundsWon read the local user's id from GameFSM.userSaveGame,
 * so they answer from that user's side.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
    [Serializable]

    public class MatchResult
    {
        public UserInfo winner;

        public UserInfo loser;

        public List<RoundResult> roundResults = new List<RoundResult>();
        public int totalWinnerFame;
        public int totalLoserFame;

        public MatchSnapshot matchSnapshot;

        public RewardsRegistry.SaveableRegistry fixedRewardsRegistry = new RewardsRegistry.SaveableRegistry();
        public RewardsRegistry.SaveableRegistry randomRewardsRegistry = new RewardsRegistry.SaveableRegistry();

        /// <summary>
        /// Caches filled lazily by GetLoadedFixedRewards and GetLoadedRandomRewards from the
        /// saveable registries above.
        /// </summary>
        private RewardsRegistry loadedFixedRewardsRegistry = null;
        private RewardsRegistry loadedRandomRewardsRegistry = null;

        public bool surrender;
        public bool multiChests;

        public bool simulated;
        public ReplayManager.ReplayMatchInfo replayInfo;

        public bool IAmTheWinner()
        {
            string _userId = GameFSM.userSaveGame.GetUserInfo().GetUserId(false);

            string _winnerId = winner.id;

            // String.Compare returns 0 when the ids compare equal, and two null ids also compare
            // equal.
            return String.Compare(_userId, _winnerId) == 0;
        }

        public MatchSnapshot.MatchPlayerInfo GetAttackerInfo()
        {
            return matchSnapshot.playerInfo;
        }

        public MatchSnapshot.MatchPlayerInfo GetDefenderInfo()
        {
            return matchSnapshot.enemyInfo;
        }

        public MatchSnapshot.MatchPlayerInfo GetWinnerInfo()
        {
            MatchSnapshot.MatchPlayerInfo _winnerInfo = null;
            // Any winner id that does not match playerInfo falls to enemyInfo, even one that
            // matches neither side.
            if (matchSnapshot.playerInfo.id == winner.id)
            {
                _winnerInfo = matchSnapshot.playerInfo;
            }
            else
            {
                _winnerInfo = matchSnapshot.enemyInfo;
            }

            return _winnerInfo;
        }

        public MatchSnapshot.MatchPlayerInfo GetLoserInfo()
        {
            MatchSnapshot.MatchPlayerInfo _loserInfo = null;
            if (matchSnapshot.playerInfo.id == loser.id)
            {
                _loserInfo = matchSnapshot.playerInfo;
            }
            else
            {
                _loserInfo = matchSnapshot.enemyInfo;
            }

            return _loserInfo;
        }

        public Dictionary<string, FighterResult> GetAttackerFighterResults(int _roundIndex)
        {
            RoundResult _roundResult = GetRoundResult(_roundIndex);

            // The side is chosen from the match-level winner, not from this round's own winner.
            if (this.winner.id == GetAttackerInfo().id)
            {
                return _roundResult.winnerFightersResults;
            }
            else
            {
                return _roundResult.loserFighterResults;
            }

        }

        public Dictionary<string, FighterResult> GetDefenderFighterResults(int _roundIndex)
        {
            RoundResult _roundResult = GetRoundResult(_roundIndex);

            if (this.winner.id == GetDefenderInfo().id)
            {
                return _roundResult.winnerFightersResults;
            }
            else
            {
                return _roundResult.loserFighterResults;
            }

        }

        public void SetFixedsRewards(RewardsRegistry.SaveableRegistry _saveableRewardsRegistry)
        {
            fixedRewardsRegistry = _saveableRewardsRegistry;
            // Clearing the cache makes the next GetLoadedFixedRewards call load from the newly set
            // saveable registry.
            loadedFixedRewardsRegistry = null;
        }

        public RewardsRegistry GetLoadedFixedRewards()
        {
            // If LoadRegistry returns null, the cache stays empty and the load runs again on the
            // next call.
            if (loadedFixedRewardsRegistry == null)
            {
                loadedFixedRewardsRegistry = fixedRewardsRegistry.LoadRegistry();
            }

            return loadedFixedRewardsRegistry;
        }

        public RewardsRegistry GetLoadedRandomRewards()
        {
            if (loadedRandomRewardsRegistry == null)
            {
                loadedRandomRewardsRegistry = randomRewardsRegistry.LoadRegistry();
            }

            return loadedRandomRewardsRegistry;
        }

        public RoundResult GetRoundResult(int _roundIndex)
        {

            // Indices past the end are clamped to the last round. For example, with 3 rounds,
            // index 5 reads roundResults[2]. Negative indices are not clamped, and an empty list
            // turns the index into -1, so the List indexer throws ArgumentOutOfRangeException.
            if (_roundIndex >= roundResults.Count)
            {
                _roundIndex = (roundResults.Count - 1);
            }

            return roundResults[_roundIndex];
        }

        /// <summary>
        /// Builds fresh per-fighter totals across all rounds in order. For each round, it takes the
        /// winner dictionary if _userId won that round and the loser dictionary otherwise. For
        /// example, a fighter with xp 10 in round 0 and 15 in round 1 ends with xp 25 and the
        /// health values from round 1.
        /// </summary>
        public Dictionary<string, FighterResult> GetMergeRoundsFighterResults(string _userId)
        {
            Dictionary<string, FighterResult> _auxDictio = new Dictionary<string, FighterResult>();

            for (int i = 0; i < this.roundResults.Count; i++)
            {
                RoundResult _roundResult = roundResults[i];

                bool _imTheWinner = _roundResult.IAmTheWinner(_userId);

                Dictionary<string, FighterResult> _dictioToAdd = _imTheWinner ? _roundResult.winnerFightersResults : _roundResult.loserFighterResults;

                foreach (var _couple in _dictioToAdd)
                {
                    if (!_auxDictio.ContainsKey(_couple.Key))
                    {
                        // The new entry starts from field defaults, so fields the merge never
                        // copies (startingNormalizedHealth, unboostedHealthNormalized, isDead)
                        // keep their defaults of 1, 1 and false.
                        _auxDictio.Add(_couple.Key, new FighterResult(_couple.Key));
                    }

                    _auxDictio[_couple.Key].MergeResultFromOtherRound(_couple.Value);
                }
            }

            return _auxDictio;
        }

        public int GetRoundsWon()
        {
            // Starts from the round count and subtracts one only when the local user lost the last
            // round. For example, 3 rounds with the last one lost gives 2, and 3 rounds with the
            // last one won gives 3.
            int _roundsWon = roundResults.Count;

            RoundResult _lastRoundResult = roundResults[roundResults.Count - 1];
            if (!_lastRoundResult.IAmTheWinner(GameFSM.userSaveGame.GetUserInfo().GetUserId(false)))
            {
                _roundsWon--;
            }

            return _roundsWon;
        }

        public void SetReplayInfo(ReplayManager.ReplayMatchInfo _replayInfo)
        {
            this.replayInfo = _replayInfo;
        }

        public ReplayManager.ReplayMatchInfo GetReplayInfo()
        {
            return replayInfo;
        }

        public bool HasReplay()
        {
            return !(replayInfo == null);
        }

		/// <summary>
		/// The parameterless constructor leaves name and id null, while the other copies both from
		/// a snapshot player entry.
		/// </summary>
		public class UserInfo
		{
			public string name;
			public string id;

			public UserInfo()
			{
				
			}
			
			public UserInfo(MatchSnapshot.MatchPlayerInfo _matchPlayerInfo)
			{
				this.id = _matchPlayerInfo.id;

				this.name = _matchPlayerInfo.name;

                
			}
		}


        public class RoundResult
        {
            public int roundIndex;

            public UserInfo winner;

            public UserInfo loser;

            public int winnerFame;

            public int loserFame;

            public Dictionary<string, FighterResult> winnerFightersResults = new Dictionary<string, FighterResult>();

            public Dictionary<string, FighterResult> loserFighterResults = new Dictionary<string, FighterResult>();

            /// <summary>
            /// Only the first result added for a fighter id on a given side is kept, and later
            /// results with the same id are ignored.
            /// </summary>
            public void AddFighterResults(FighterResult _fighterResult, bool _win)
            {
                Dictionary<string, FighterResult> _dictio = _win ? winnerFightersResults : loserFighterResults;

                if (!_dictio.ContainsKey(_fighterResult.fighterId))
                {
                    _dictio.Add(_fighterResult.fighterId, _fighterResult);
                }
            }

            public bool IAmTheWinner(string _userId)
            {
                // Uses string equality (==), which compares the characters exactly.
                return this.winner.id == _userId;
            }

            public FighterResult GetFighterResult(string _fighterId, int _round, string _userId)
            {
                // Any _userId other than the round winner's id reads the loser dictionary. A
                // fighter that is not present on that side gives null.
                Dictionary<string, FighterResult> _dictio = (winner.id == _userId) ? winnerFightersResults : loserFighterResults;

                return _dictio.ContainsKey(_fighterId) ? _dictio[_fighterId] : null;
            }
        }

        [Serializable]
        public class FighterResult
        {
            public string fighterId;

            public int xp;

            public int level;

            public float currentLevelProgress;

            public float healthProgressDiff;

            public float startingNormalizedHealth = 1;

            public float originalNormalizedHealth;

            public float normalizedHealth;

            public float unboostedHealthNormalized = 1;

            public bool trainingLossRefreshedFeedback;
            
            public int power;

            public bool isDead;

            public XpGainReason xpGainReason;

            public FighterResult(string _fighterId)
            {
                fighterId = _fighterId;
            }

            /// <summary>
            /// Folds a later round into this total: xp adds up, level keeps the higher value, the
            /// progress, health and power fields take the incoming round's values, and the
            /// training-loss flag stays true once any round sets it.
            /// </summary>
            public void MergeResultFromOtherRound(FighterResult _fighterResult)
            {
                this.xp += _fighterResult.xp;
                this.level = Mathf.Max(this.level,_fighterResult.level);
                this.currentLevelProgress = _fighterResult.currentLevelProgress;
                this.healthProgressDiff = _fighterResult.healthProgressDiff;
                this.normalizedHealth = _fighterResult.normalizedHealth;
                this.originalNormalizedHealth = _fighterResult.originalNormalizedHealth;

                this.trainingLossRefreshedFeedback = this.trainingLossRefreshedFeedback || _fighterResult.trainingLossRefreshedFeedback;

                this.power = _fighterResult.power;

                // Only LevelClamped carries over. For example, a total at Normal that merges a
                // PowerDifferenceClamped round stays Normal, while a merged LevelClamped round
                // changes it to LevelClamped.
                if (_fighterResult.xpGainReason == FighterResult.XpGainReason.LevelClamped)
                    this.xpGainReason = FighterResult.XpGainReason.LevelClamped;
            }

            public enum XpGainReason
            {
                Normal,
                PowerDifferenceClamped,
                LevelClamped,
                NoParticipation
            }
            
        }

        public int m_score;
    }
