/*
 * Abstract base for reward definitions stored as assets. Subclasses apply and validate rewards,
 * while the sprite and the pending-on-error flag are read through GetSprite and
 * StoreAsPendingIfErrorExist.
 */
using UnityEngine;

public abstract class RewardSO : ScriptableObject
{
	[SerializeField] private Sprite sprite;
	public string key;
	protected bool storeAsPendingIfErrorExist;

	public abstract void ApplyReward(RewardCollection _reward, string _context, bool _isSavings = false);
	public abstract string CanApplyReward(RewardCollection _reward, bool _force = false);
	public abstract AudioClip GetAudioClip();
	public abstract string GetResourcesPath();

	public virtual Sprite GetSprite()
	{
		return this.sprite;
	}

	public bool StoreAsPendingIfErrorExist()
	{
		return this.storeAsPendingIfErrorExist;
	}
}
