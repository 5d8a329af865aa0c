/*
 * Shop message popup whose message slides in from the left on Open and out to the right on Close,
 * each move taking ANIM_TIME.
 */
using DG.Tweening;
using UnityEngine;

public class GFFShopMessagePopup : BravoShopMessagePopup {
	private const float ANIM_TIME = .50f;
	public Transform messageTr;

	public override void Open(string _message) {
		base.Open(_message);
		Vector3 pos = messageTr.localPosition;
		pos.x = -2000;
		messageTr.localPosition = pos;
		messageTr.DOLocalMoveX(0, ANIM_TIME).SetEase(Ease.OutExpo);
	}

	public override void Close(string _message, float _delay) {
		if (!string.IsNullOrEmpty(_message)) {
			if (!gameObject.activeSelf) {
				Open(_message);
				// Delays the slide-out until the slide-in just started by Open has finished.
				_delay += ANIM_TIME;
			} else {
				LocalizeMessage(_message);
			}
		}
		if (gameObject.activeSelf) {
			messageTr.DOLocalMoveX(2000, ANIM_TIME).SetDelay(_delay).SetEase(Ease.InExpo).OnComplete(Hide);
		}
	}
}
