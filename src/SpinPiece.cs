/*
 * Lays out and paints one slice of the prize wheel. ConfigureSpinPiece turns the prize's share of
 * the round weight into an arc: it sets the slice image's fill and rotation, records the angular
 * range that is later matched against the wheel's stop angle, centres the prize icon within the
 * arc and shapes the hidden glow the same way. It then picks the slice colour and icon from the
 * reward type, or the death style for a dead prize, and shrinks the icon on narrow slices.
 * sumRoundWeight, prize and rewardCollection must be assigned before it is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinPiece : MonoBehaviour
{
    /// <summary>
    /// Slices narrower than this many degrees get a smaller prize icon in AdjustSize.
    /// </summary>
    private float minAngletoResize = 30;

    public RewardCollection rewardCollection;
    public SpinPrize prize;

    public SpinPieceGlow Glow;

    public Image pieceImage;
    public Image prizeTypeImage;
    public Image prizeTypeImageContent;


    [Header("Rewards Color")]
    public Color consumableColor;
    public Color statueColor;
    public Color itemColor;
    public Color orbsColor;
    public Color deathColor;
    public Color goldColor;
    public Color woodColor;
    public Color stoneColor;
    public Color ironColor;
    public Color normalKeyColor;
    public Color specialKeyColor;
    public Color hardCoindColor;

    [Header("Rewards Sprite")]
    public Sprite deadSprite;
    public Sprite consumableSprite;
    public Sprite itemSprite;
    public Sprite normalKeySprite;
    public Sprite specialKeySprite;
    public Sprite statueWoodSprite;
    public Sprite statueMarbleSprite;
    public Sprite statueSilverSprite;
    public Sprite statueGoldSprite;

    public int totalPieces;
    /// <summary>
    /// Fraction of the full wheel this piece covers, computed from the prize's visual weight.
    /// </summary>
    public float realPieceWeight;
    /// <summary>
    /// Sum of the visual weights of all pieces in the round; it must be set and nonzero before
    /// ConfigureSpinPiece, because the weight is divided by it.
    /// </summary>
    public float sumRoundWeight;
    
    /// <summary>
    /// Inclusive upper bound of the stop angles this piece wins on; finalRadialPos is the exclusive
    /// lower bound.
    /// </summary>
    public float initRadialPos;
    public float finalRadialPos;

    /// <summary>
    /// _zRotation is where the slice starts, in degrees. With _zRotation 90 and a weight of 0.25,
    /// initRadialPos is 270 and finalRadialPos 180, so the piece covers stop angles above 180 up to
    /// 270. The icon holder is turned back by half the arc, -45 here, so it sits in the middle of
    /// the slice.
    /// </summary>
    public void ConfigureSpinPiece(float _zRotation)
    {
        realPieceWeight = GetRealPieceWeight();

        initRadialPos = Mathf.Abs(360 - _zRotation);
        finalRadialPos = Mathf.Abs(initRadialPos - (realPieceWeight * 360));

        float _initRotation = Mathf.Abs(_zRotation);
        float _endRotation = Mathf.Abs(_initRotation + (realPieceWeight * 360));

        this.pieceImage.fillAmount = realPieceWeight;
        pieceImage.transform.localEulerAngles = new Vector3(0, 0, -_zRotation);

        this.prizeTypeImageContent.transform.localEulerAngles = new Vector3(0, 0, -((_endRotation -_initRotation) / 2));
       
        // The glow starts hidden but gets the same fill and rotation as the slice, so it matches
        // when shown.
        Glow.gameObject.SetActive(false);
        Glow.GlowImage.fillAmount = realPieceWeight;
        Glow.GlowImage.transform.localEulerAngles = new Vector3(0, 0, -_zRotation);

        RewardSO _reward = null;

        // Dead prizes pass null, which SetColorAndImage treats as the death style.
        if (prize.isDead == false)
        {
            _reward = this.rewardCollection.rewardType;
        }

        SetColorAndImage(_reward);
        AdjustSize();
    }

    /// <summary>
    /// Null selects the death colour and sprite. Other rewards are matched by type in order; for a
    /// type or resource not covered, or a statue rarity outside R2 to R5, the matching colour or
    /// sprite is left as it was.
    /// </summary>
    private void SetColorAndImage(RewardSO _reward)
    {
        prizeTypeImage.gameObject.SetActive(true);

        if (_reward == null)
        {
            pieceImage.color = deathColor;
            prizeTypeImage.overrideSprite = deadSprite;
        }
        else
        {
            if (_reward is EquipableReward)
            {
                prizeTypeImage.overrideSprite = itemSprite;
                // Only equipable icons get a tint, taken from the rarity colour supplied by the
                // equipable item manager.
                prizeTypeImage.color = GFFEquipableItemManager.Instance.GetColorForRarity(rewardCollection.rarity);
                pieceImage.color = itemColor;
            }
            else if (_reward is OrbReward)
            {
                prizeTypeImage.overrideSprite = _reward.GetSprite();
                pieceImage.color = orbsColor;
            }
            else if (_reward is ResourceReward)
            {
                ResourceTypes _resource = ((ResourceReward)_reward).resourceType;

                switch (_resource)
                {
                    // Regular keys of every event share one colour and sprite; the special keys
                    // below do the same.
                    case ResourceTypes.HALLOWEEN_REGULAR_KEY:
                    case ResourceTypes.CHRISTMAS_REGULAR_KEY:
                    case ResourceTypes.VALENTINES_REGULAR_KEY:
                        pieceImage.color = normalKeyColor;
                        prizeTypeImage.overrideSprite = normalKeySprite;
                        break;

                    case ResourceTypes.HALLOWEEN_SPECIAL_KEY:
                    case ResourceTypes.CHRISTMAS_SPECIAL_KEY:
                    case ResourceTypes.VALENTINES_SPECIAL_KEY:
                        pieceImage.color = specialKeyColor;
                        prizeTypeImage.overrideSprite = specialKeySprite;
                        break;

                    case ResourceTypes.FORGE_TRANSMUTATION_STONE_R1:
                        pieceImage.color = orbsColor;
                        prizeTypeImage.overrideSprite = _reward.GetSprite();
                        break;

                    case ResourceTypes.FORGE_TRANSMUTATION_STONE_R2:
                        pieceImage.color = orbsColor;
                        prizeTypeImage.overrideSprite = _reward.GetSprite();
                        break;

                    case ResourceTypes.FORGE_TRANSMUTATION_STONE_R3:
                        pieceImage.color = orbsColor;
                        prizeTypeImage.overrideSprite = _reward.GetSprite();
                        break;

                    case ResourceTypes.FORGE_TRANSMUTATION_STONE_R4:
                        pieceImage.color = orbsColor;
                        prizeTypeImage.overrideSprite = _reward.GetSprite();
                        break;

                    case ResourceTypes.FORGE_TRANSMUTATION_STONE_R5:
                        pieceImage.color = orbsColor;
                        prizeTypeImage.overrideSprite = _reward.GetSprite();
                        break;


                    case ResourceTypes.GOLD:
                        pieceImage.color = goldColor;
                        prizeTypeImage.overrideSprite = _reward.GetSprite();
                        break;
                    case ResourceTypes.WOOD:
                        pieceImage.color = woodColor;
                        prizeTypeImage.overrideSprite = _reward.GetSprite();
                        break;
                    case ResourceTypes.IRON:
                        pieceImage.color = ironColor;
                        prizeTypeImage.overrideSprite = _reward.GetSprite();
                        break;
                    case ResourceTypes.STONE:
                        pieceImage.color = stoneColor;
                        prizeTypeImage.overrideSprite = _reward.GetSprite();
                        break;
                    case ResourceTypes.HARD_COIN:
                        pieceImage.color = hardCoindColor;
                        prizeTypeImage.overrideSprite = _reward.GetSprite();
                        break;
                    case ResourceTypes.FORGESTONE:
                        pieceImage.color = orbsColor;
                        prizeTypeImage.overrideSprite = _reward.GetSprite();
                        break;

                    default:
                        {
                            // Any other resource takes its colour from the resource manager's icon
                            // entry; if there is none, neither colour nor sprite changes.
                            GFFResourcesIcons _icon = GFFResourcesManager.Instance.GetResourceIcon(_resource);
                            if (_icon != null)
                            {
                                pieceImage.color = _icon.color;
                                prizeTypeImage.overrideSprite = _reward.GetSprite();
                            }
                        }
                        break;
                }
            }
            else if (_reward is StatueSO)
            {

                // Rarity picks the statue sprite from R2 to R5; every statue gets the same colour.
                if (rewardCollection.rarity == Rarity.R2)
                {
                    prizeTypeImage.overrideSprite = statueWoodSprite;
                }
                if (rewardCollection.rarity == Rarity.R3)
                {
                    prizeTypeImage.overrideSprite = statueMarbleSprite;
                }
                if (rewardCollection.rarity == Rarity.R4)
                {
                    prizeTypeImage.overrideSprite = statueSilverSprite;
                }
                if (rewardCollection.rarity == Rarity.R5)
                {
                    prizeTypeImage.overrideSprite = statueGoldSprite;
                }

                pieceImage.color = statueColor;
            }
            else if (_reward is ConsumableReward)
            {
                prizeTypeImage.overrideSprite = consumableSprite;
                pieceImage.color = consumableColor;
            }
        }
    }

    /// <summary>
    /// Arc width is initRadialPos - finalRadialPos: a weight of 0.05 gives 18 degrees, under the
    /// default 30, so the icon is scaled to 70%. The current scale is multiplied, so each call on a
    /// narrow piece shrinks the icon again.
    /// </summary>
    public void AdjustSize()
    {
        float _pieceSize = initRadialPos - finalRadialPos;

        if(_pieceSize < minAngletoResize)
        {
            prizeTypeImage.transform.localScale = new Vector3(prizeTypeImage.transform.localScale.x * 0.7f, prizeTypeImage.transform.localScale.y * 0.7f, 1);
        }
    }

    /// <summary>
    /// A visualWeight of 2 with sumRoundWeight 8 gives 0.25, a quarter of the wheel.
    /// </summary>
    public float GetRealPieceWeight()
    {
        return prize.visualWeight / sumRoundWeight;
    }
}
