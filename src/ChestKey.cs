using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// One key icon of the multi-chest rewards window: keys pop in one after another and each opened
/// chest consumes the last one.
/// </summary>
public class ChestKey : MonoBehaviour
{
	private const float APPEAR_DURATION = 0.25f;
	private const float APPEAR_DELAY_PER_KEY = 0.1f;
	private const float CONSUME_DURATION = 0.25f;

	/// <summary>
	/// Scales the key in after a delay that grows with its index, then calls _onAppeared.
	/// </summary>
	public void Appear(int _index, Action _onAppeared)
	{
		gameObject.SetActive(true);
		transform.localScale = Vector3.zero;
		transform.DOScale(Vector3.one, APPEAR_DURATION).SetDelay(_index * APPEAR_DELAY_PER_KEY).SetEase(Ease.OutBack).OnComplete(() =>
		{
			if (_onAppeared != null)
			{
				_onAppeared();
			}
		});
	}

	/// <summary>
	/// Scales the key out and destroys it.
	/// </summary>
	public void ConsumeKey()
	{
		transform.DOKill();
		transform.DOScale(Vector3.zero, CONSUME_DURATION).SetEase(Ease.InBack).OnComplete(() =>
		{
			Destroy(gameObject);
		});
	}
}
