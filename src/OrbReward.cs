/*
 * A reward asset that grants orbs of one color and size through OrbManager. It supplies the orb's
 * sprite and sound, and never blocks a reward.
 */
using UnityEngine;

public class OrbReward : RewardSO {

    public OrbManager.OrbColor orbColor;
    public OrbManager.OrbSize orbSize;

    public override Sprite GetSprite()
    {
        return OrbManager.Instance.GetSprite(orbColor, orbSize);
    }

    public override AudioClip GetAudioClip()
    {
        return OrbManager.Instance.orbSound;
    }

    public override void ApplyReward(RewardCollection _reward, string _context,bool _isSavings = false)
    {
        // The key combines color and size, so each pairing is a separate resource counter. The
        // grant is then registered with the event tracker under the given context.
        OrbManager.Instance.Add(OrbManager.GetKey(orbColor, orbSize), _reward.quantity, null);
        EventTracker.Instance.RegisterResourceFromReward(_reward, _context);
    }

    public override string GetResourcesPath()
    {
        return "Orbs/" + name;
    }

    public override string CanApplyReward(RewardCollection _reward, bool _force)
    {
        // Null is the no-error result, so orb rewards are always accepted.
        return null;
    }

    public override string ToString()
    {
        // Yields the color and size enum names separated by a space.
        return string.Format(string.Format("{0} {1}", orbColor, orbSize));
    }
}
