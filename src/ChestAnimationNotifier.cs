/*
 * Turns four parameterless calls, such as animation events, into C# events that ChestController
 * subscribes to; each raise is skipped when no handler is attached.
 */
using UnityEngine;
using DG.Tweening;

public class ChestAnimationNotifier : MonoBehaviour
{
	public delegate void AnimationNotifyHandler();

	public event AnimationNotifyHandler OnHitGround;

	public event AnimationNotifyHandler OnIdleMove;

	public event AnimationNotifyHandler OnChestOpened;

	public event AnimationNotifyHandler OnChestShake;

	public void HitGroundEvent()
	{
		if (this.OnHitGround != null)
		{
			this.OnHitGround();
		}
	}

	public void IdleMoveEvent()
	{
		if (this.OnIdleMove != null)
		{
			this.OnIdleMove();
		}
	}

	public void OpenChestEvent()
	{
		if (this.OnChestOpened != null)
		{
			this.OnChestOpened();
		}
	}

	public void ShakeChestEvent()
	{
		if (this.OnChestShake != null)
		{
			this.OnChestShake();
		}
	}
}
