/*
 * Builds and runs the prize wheel for a live-event carnival. Each round's prizes from
 * SpinConfigurator become wheel slices with reward previews; a weighted draw picks the landing
 * slice and returns an angle inside it. Init must be called first, since it creates the lists and
 * reads the configurator from the current live event. actualRound starts at -1, so NextRound moves
 * to round 0 and builds it, and IsFinalRound turns true once the index reaches the round count.
 * Retries within a round change how likely dead slices are through deadReductionChancesByRetry.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SpinController : MonoBehaviour
{
      public  SpinPiece spinPieceTemplate;
      public  SpinPieceGlow spinPieceGlowTemplate;
      /// <summary>
      /// Retries since the last GoBackSpin; the per-round roundRetries, reset each round, is what
      /// weights dead slices.
      /// </summary>
      public  int          actualRetrys;
      public  GameObject   separator;
      public  int actualRound = -1;
      public ChestRewardGenerator rewardGenerator;
      /// <summary>
      /// Evaluated at the current round's retry count; the result multiplies each dead slice's
      /// weight in the draw but does not change its size on the wheel.
      /// </summary>
      public AnimationCurve deadReductionChancesByRetry;

      public SpinConfigurator SpinConfigurator { get; private set; }

      private int maxRounds;
      private List<SpinPiece> roundSpinPieces;
      private List<SpinPieceGlow> roundSpinGlowPieces;
      private List<GameObject> separatorList;

      private int roundRetries;

      public void Init()
      {
            roundSpinPieces = new List<SpinPiece>();
            roundSpinGlowPieces = new List<SpinPieceGlow>();
            separatorList = new List<GameObject>();

            SpinConfigurator = LiveEventManager.Instance.currentEvent.GetCarnival().SpinConfiguratorSO;
            maxRounds = SpinConfigurator.rounds.Count;
      }

      public void StartNewRound()
      {
            GenerateRoundRewards(actualRound);
      }

      /// <summary>
      /// The round index must lie within rounds. Old pieces, glows and separators are destroyed
      /// first. Each prize gets a separator at cumulativeDegree, starting at -180, and a piece
      /// starting at initRadialPos. Both then advance by the realPieceWeight that
      /// ConfigureSpinPiece sets, times 360, so the slices follow one another around the circle in
      /// prize order.
      /// </summary>
      public void GenerateRoundRewards(int _round)
      {
            if (SpinConfigurator != null)
            {
                  ClearSpin();
                  SpinRound round = SpinConfigurator.rounds[_round];
                  float initRadialPos = 0;
                  float cumulativeDegree = -180;
                  float roundSum = 0;
                  foreach (SpinPrize prize in round.prizes)
                  {
                        roundSum += prize.visualWeight;
                  }

                  foreach (SpinPrize prize in round.prizes)
                  {
                        GameObject _separator = Instantiate(separator);
                        _separator.gameObject.SetActive(true);
                        _separator.transform.SetParent(transform.parent, false);
                        _separator.transform.localEulerAngles = new Vector3(0, cumulativeDegree, 0);
                        _separator.transform.localPosition = new Vector3(0, -0.25f, 0);

                        separatorList.Add(_separator);

                        SpinPiece spinPiece              = Instantiate(spinPieceTemplate);
                        SpinPieceGlow spinPieceGlow      = Instantiate(spinPieceGlowTemplate);
                        spinPieceGlow.gameObject.SetActive(true);
                        spinPieceGlow.transform.SetParent(transform, false);
                        RewardCollection rewardCollection = null;

                        // Dead prizes, and prizes whose generated registry is empty, keep a null
                        // rewardCollection; otherwise only the first reward in order is shown on
                        // the piece.
                        if (prize.isDead == false)
                        {
                              RewardsRegistry registry = GenerateRewardRegistry(prize);

                              if (registry.HasRewards())
                              {
                                    rewardCollection = registry.GetAllRewardsInOrder()[0];
                              }
                        }

                        spinPiece.rewardCollection                     = rewardCollection;
                        spinPiece.prize                                = prize;
                        spinPiece.gameObject.SetActive(true);
                        // Set before this piece is added to the list, so it equals the piece's
                        // index in the round.
                        spinPiece.totalPieces                          = roundSpinPieces.Count;
                        spinPiece.sumRoundWeight                       = roundSum;
                        spinPiece.Glow                                 = spinPieceGlow;
                        spinPiece.transform.SetParent(transform, false);
                        spinPiece.ConfigureSpinPiece(initRadialPos);
                        initRadialPos                                 += spinPiece.realPieceWeight * 360;
                        cumulativeDegree                              += spinPiece.realPieceWeight * 360;
                        roundSpinGlowPieces.Add(spinPieceGlow);
                        roundSpinPieces.Add(spinPiece);
                  }
            }
      }

      /// <summary>
      /// Wraps the prize in a one-roll random-content entry at the prize's rarity and generates it
      /// at the player's fighters tweaked metalevel.
      /// </summary>
      private RewardsRegistry GenerateRewardRegistry(SpinPrize _prize)
      {
            string _itemPath = _prize.itemOrLootTable;
            ChestReward.ChestRewardInfo chestRewardInfo = new ChestReward.ChestRewardInfo();
            ChestReward.ItemOrLootTable itemOrLoot = new ChestReward.ItemOrLootTable();
            itemOrLoot.itemOrPath = _itemPath;
            itemOrLoot.quantityOrRolls = 1;
            itemOrLoot.rarity = _prize.rarity;
            chestRewardInfo.ramdomContent.Add(itemOrLoot);
            int levelTier = GameFSM.gameData.GetFightersTweakedMetalevel();
            return rewardGenerator.GenerateReward(chestRewardInfo, levelTier, string.Empty, false, true);
      }

      private float GetDeadSliceWeightReduction()
      {
            return deadReductionChancesByRetry.Evaluate(roundRetries);
      }

      /// <summary>
      /// The total weight scales dead slices by the retry curve. A number from 0 to that total is
      /// compared with a running sum over slices, heaviest realWeight first, and the first slice
      /// whose sum reaches it wins. Example: weights 5, 3 (dead) and 2 with a curve value of 0.5
      /// total 8.5, and a draw of 6 passes 5 but reaches 6.5, landing on the dead slice. The angle
      /// is random within the slice with 15 percent trimmed at each end: finalRadialPos 60 and
      /// initRadialPos 120 give 69 to 111. It is 0 when no slice is picked.
      /// </summary>
      public int GenerateAndGetRewardAngle()
      {
            int angle = 0;
            float sumWeight = 0;
            foreach (SpinPiece spinPiece in roundSpinPieces)
            {
                  if (spinPiece.prize.isDead == true)
                  {
                        sumWeight += (spinPiece.prize.realWeight * GetDeadSliceWeightReduction());
                  }
                  else
                  {
                        sumWeight += spinPiece.prize.realWeight;
                  }
            }

            float rand = UnityEngine.Random.Range(0, sumWeight);
            SpinPiece rewardPiece = null;
            float weightofPiece = 0;
            // This sorts roundSpinPieces itself, so after a draw the list from GetSpinPieces is in
            // weight order.
            List<SpinPiece> orderPrizesList = OrderPrizesListByWeight(roundSpinPieces);
            foreach (SpinPiece spinPiece in orderPrizesList)
            {
                  if (spinPiece.prize.isDead == true)
                  {
                        weightofPiece += (spinPiece.prize.realWeight * GetDeadSliceWeightReduction());
                  }
                  else
                  {
                        weightofPiece += spinPiece.prize.realWeight;
                  }

                  if (rand <= weightofPiece)
                  {
                        rewardPiece = spinPiece;
                        weightofPiece = 0;
                        rand = 0;
                        break;
                  }
            }

            if (rewardPiece != null)
            {
                  float sliceReduction = (rewardPiece.initRadialPos - rewardPiece.finalRadialPos) * 0.15f;
                  angle = (int)UnityEngine.Random.Range((rewardPiece.finalRadialPos + sliceReduction), (rewardPiece.initRadialPos - sliceReduction));
            }
           
            return angle;
      }

      public List<SpinPiece> OrderPrizesListByWeight(List<SpinPiece> _spinPieces)
      {
            List<SpinPiece> newList = new List<SpinPiece>();
            // newList becomes the same object as _spinPieces, so the swap sort below reorders the
            // caller's list in place and returns it, largest realWeight first; equal weights are
            // swapped too.
            newList = _spinPieces;

            for (int i = 0; i < newList.Count; ++i)
            {
                  for (int j = i + 1; j < newList.Count; ++j)
                  {
                        SpinPiece a = newList[i];
                        SpinPiece b = newList[j];

                        if (a.prize.realWeight <= b.prize.realWeight)
                        {
                              SpinPiece temp = a;
                              newList[i] = newList[j];
                              newList[j] = temp;
                        }
                  }
            }

            return newList;
      }

      public void ClearSpin()
      {
            foreach (SpinPiece spinPiece in roundSpinPieces)
            {
                  Destroy(spinPiece.gameObject);
            }
            roundSpinPieces.Clear();

            foreach (SpinPieceGlow spinPieceGlow in roundSpinGlowPieces)
            {
                  Destroy(spinPieceGlow.gameObject);
            }
            roundSpinGlowPieces.Clear();

            foreach (GameObject separator in separatorList)
            {
                  Destroy(separator);
            }

            separatorList.Clear();
      }

      public void NextRound()
      {
            actualRound++;
            roundRetries = 0;
            if (!IsFinalRound())
            {
                  StartNewRound();
            }
      }

      /// <summary>
      /// True once NextRound has stepped one past the last configured round; no round is built in
      /// that state.
      /// </summary>
      public bool IsFinalRound()
      {
            return actualRound == maxRounds;
      }

      public List<SpinPiece> GetSpinPieces()
      {
            return roundSpinPieces;
      }

      /// <summary>
      /// Returns to round 0 with every retry counter cleared and a fresh wheel built.
      /// </summary>
      public void ResetSpin()
      {
            GoBackSpin();
            NextRound();
      }

      /// <summary>
      /// Leaves the wheel empty at round -1; NextRound must run before the next spin.
      /// </summary>
      public void GoBackSpin()
      {
            actualRound = -1;
            actualRetrys = 0;
            roundRetries = 0;
            ClearSpin();
      }

      /// <summary>
      /// Raises both the session counter and the per-round counter; only the per-round one feeds
      /// the dead-slice weight.
      /// </summary>
      public void AddRetry()
      {
            actualRetrys++;
            roundRetries++;
      }
}
