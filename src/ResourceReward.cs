/*
 * Adds this asset's resourceType through GFFResourcesManager with onlyForCapacity set, optionally
 * from a source transform, and reports claims to EventTracker. CanApplyReward turns a negative
 * capacity difference into a localized max-capacity error.
 */
using UnityEngine;

public class ResourceReward : RewardSO
{
    public ResourceTypes resourceType;

    public override void ApplyReward(RewardCollection _reward, string _context, bool _isSavings = false)
    {
        GFFResourcesManager.Instance.TryAdd(resourceType,
            _reward.quantity,
            null,
            _isSavings,
            onlyForCapacity: true);
        EventTracker.Instance.RegisterResourceFromReward(_reward, _context);
    }

    public void ApplyRewardWithParticleEffects(RewardCollection _reward, Transform _source, string _context, bool _isSavings = false)
    {
        GFFResourcesManager.Instance.TryAdd(resourceType, _reward.quantity, _source, _isSavings, onlyForCapacity: true);
        EventTracker.Instance.RegisterResourceFromReward(_reward, _context);
    }
    /// <summary>
    /// Unlike the other overloads, this one does not report to EventTracker and always passes false
    /// for _isSavings.
    /// </summary>
    public void ApplyRewardWithParticleEffects(RewardCollection _reward, Transform _source)
    {
        GFFResourcesManager.Instance.TryAdd(resourceType, _reward.quantity, _source, false, onlyForCapacity: true);
    }

    public override Sprite GetSprite()
    {
        var resourceOption = GFFResourcesManager.Instance.GetResourceIcon(resourceType);
        return resourceOption.sprite;
    }

    public override AudioClip GetAudioClip()
    {
        var resourceOption = GFFResourcesManager.Instance.GetResourceOption(this.resourceType);
        return resourceOption.sound;
    }

    /// <summary>
    /// The asset name serves as this reward's key when a registry is converted to SaveableRegistry.
    /// </summary>
    public override string GetResourcesPath()
    {
        return name;
    }

    /// <summary>
    /// Returns null for no error. A negative difference yields the error unless _force is set and
    /// its magnitude differs from the quantity. With quantity 10, a difference of -3 returns null
    /// when forced, while -10 returns the error even when forced.
    /// </summary>
    public override string CanApplyReward(RewardCollection _reward, bool _force)
    {
        string result = null;
        var difference = GFFResourcesManager.Instance.GetCapacityDiff(resourceType, _reward.quantity);
        if (difference < 0)
        {
            //we need the value not signed
            if (Mathf.Abs(difference) != _reward.quantity)
            {
                //if we can apply some reward and it is not a one by one error....we apply
                if (_force)
                {
                    return result;
                }
            }
            var sResource = RebornLocalization.Get("_" + resourceType.ToString());
            result = RebornLocalization.Get("RESOURCE_MAX_CAPACITY_ERROR", new string[] { sResource });
        }
        return result;
    }
}
