/*
 * Button that shows the player's hard coin savings. It is visible only when savings exist and the
 * savings controller reports it active from delta data. It subscribes to the controller's static
 * events from Awake to OnDestroy, so it keeps updating while hidden. A rise in savings pulses the
 * button and floats a "+N" label downward, then fades it out.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Reborn.Games.Item;
using Reborn.Utils;
using Reborn.UIManaging;

public class HardCoinsSavingsButton : MonoBehaviour 
{
	public RebornButton button;
	[SerializeField]
	private Text quantity;
	[SerializeField] 
	private Text labelInfo;


	private int currentQuantity;
	private Tweener tweener;
	private Tweener labelMoveTweener;
	private Tweener labelAlphaTweener;
	
	private Vector3 originalLabelPosition;
	private Color originalLabelColor;
	
	void Awake()
	{
		// Moves the label to the button's parent so the scale pulse on this transform does not
		// scale it.
		labelInfo.transform.parent = this.transform.parent;
		HardCoinsSavingsController.onDataRecivedFromDelta += OnDataReceivedFromDelta;
		HardCoinsSavingsController.OnSavingsChangeValue += UpdateSavings;

		// ResetLabel restores this world position and colour after each floating animation.
		originalLabelPosition = labelInfo.transform.position;
		originalLabelColor = labelInfo.color;

		TryToEnableButton();

	}

	public void OnEnable()
	{
		currentQuantity = HardCoinsSavingsController.Instance.GetSavings();
		quantity.text = currentQuantity.ToString();
	}

	void OnDestroy()
	{
		HardCoinsSavingsController.onDataRecivedFromDelta -= OnDataReceivedFromDelta;
		HardCoinsSavingsController.OnSavingsChangeValue -= UpdateSavings;
	}

	/// <summary>
	/// For example, savings going from 40 to 55 show "+15". The label moves down 0.2 units over 0.5
	/// seconds, then fades over 0.5 seconds after a 0.5-second delay.
	/// </summary>
	public void UpdateSavings(int _quantity)
	{		
		int oldQty = currentQuantity;
		int difference = _quantity - currentQuantity;

		currentQuantity = _quantity;

		TryToEnableButton();

		quantity.text = _quantity.ToString();
		ResetLabel();

		if (currentQuantity > oldQty && !SceneLoader.ScemeTransitionRunning)
		{
			if (tweener != null)
			{
				tweener.Complete();
			}

			Vector3 scaleAux = transform.localScale;
			// The scale captured before the tween is restored when it completes.
			tweener = transform.DOScale(transform.localScale*1.2f,0.15f).SetLoops(2, LoopType.Yoyo).
				OnComplete(()=>
				{
					transform.localScale = scaleAux;
				});


			if (labelMoveTweener != null)
			{
				labelMoveTweener.Complete();					
			}
			if (labelAlphaTweener != null)
			{
				labelAlphaTweener.Complete();
			}

			labelInfo.text = "+"+difference;
			labelInfo.gameObject.SetActive(true);
			float delay  = 0.5f;
			labelMoveTweener = labelInfo.transform.DOMove(Vector3.down*0.2f,delay).SetRelative().SetEase(Ease.OutQuad);
			labelAlphaTweener = labelInfo.DOFade(0f,0.5f).SetEase(Ease.InQuad).SetDelay(delay).OnComplete(()=>
			{
				// The callback can fire after the object is destroyed, and Unity's null comparison
				// catches that case.
				if (this == null)
				{
					return;
				}

				ResetLabel();
			});
		}
	}

	private void OnDataReceivedFromDelta(bool _active)
	{
		TryToEnableButton();
	}

    public void TryToEnableButton()
    {
	    // Leaves visibility unchanged during the minigame state or while the gladiator
	    // presentation window is open.
	    if (CityManager.Instance != null && CityHud.Instance != null)
	    {
		    if (CityManager.Instance.Fsm.GetCurrentState() == CityManager.Instance.minigameState ||
			    CityHud.Instance.gladiatorPresentationWindow.IsOpened)
		    {
			    return;
		    }
	    }

	    bool activeFromDelta = HardCoinsSavingsController.Instance != null &&
		    HardCoinsSavingsController.Instance.activatedFromDelta;

	    // Visible only when savings are above zero and the controller marks it active from delta.
	    gameObject.SetActive(GameFSM.gameData.hardCoinsSavings > 0 && activeFromDelta);
    }

	private void ResetLabel()
	{
		labelInfo.gameObject.SetActive(false);
		labelInfo.transform.position = originalLabelPosition;
		labelInfo.color = originalLabelColor;
	}
}
