/*
 * Shows one spin reward. ConfigureRewardComponent picks a sprite for the reward type and writes
 * "x" plus the quantity. One second later ActivateElement turns the object on, plays the appear
 * sound on the MUSIC mixer, and starts the particles; the sound and particles are optional.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinRewardsComponent : MonoBehaviour
{
    public Image rewardImage;
    public Text amountText;
    public ParticleSystem particleEffect;
    public AudioClip appearSound;

    public Sprite itemSprite;
    public Sprite statueWoodSprite;
    public Sprite statueMarbleSprite;
    public Sprite statueSilverSprite;
    public Sprite statueGoldSprite;
    public Sprite consumableSprite;
    public Sprite orbSprite;

    public void ConfigureRewardComponent(RewardCollection _reward)
    {
        SetRewardSprite(_reward);

        amountText.text = "x" + _reward.quantity;
        Invoke(nameof(ActivateElement), 1);
    }
    /// <summary>
    /// Only equipable rewards set a color, tinted by rarity. Other reward types keep whatever color
    /// the image already had.
    /// </summary>
    public void SetRewardSprite(RewardCollection _reward)
    {
        var reward = _reward.rewardType;
        if (reward is EquipableReward)
        {
            rewardImage.overrideSprite = itemSprite;
            rewardImage.color = GFFEquipableItemManager.Instance.GetColorForRarity(_reward.rarity);
        }
        else if (reward is OrbReward)
        {
            rewardImage.overrideSprite = reward.GetSprite();
        }
        else if (reward is StatueSO)
        {
            // Only rarities R2 to R5 map to statue sprites. Any other rarity leaves the previous
            // override sprite in place.
            if (_reward.rarity == Rarity.R2)
            {
                rewardImage.overrideSprite = statueWoodSprite;
            }
            if (_reward.rarity == Rarity.R3)
            {
                rewardImage.overrideSprite = statueMarbleSprite;
            }
            if (_reward.rarity == Rarity.R4)
            {
                rewardImage.overrideSprite = statueSilverSprite;
            }
            if (_reward.rarity == Rarity.R5)
            {
                rewardImage.overrideSprite = statueGoldSprite;
            }
        }
        else if (reward is ConsumableReward)
        {
            rewardImage.overrideSprite = consumableSprite;
        }
        else if (reward is ResourceReward)
        {
            rewardImage.overrideSprite = reward.GetSprite();
        }
    }
    private void ActivateElement()
    {
        gameObject.SetActive(true);
        if (appearSound != null)
        {
            SoundManager.Instance.Play2DSound(appearSound, SoundManager.SoundMangerAudiomixers.MUSIC);
        }
        if (particleEffect != null)
        {
            particleEffect.Play();
        }
    }
}
