/*
 * Offers a hard-coin reward for connecting Facebook. Button handlers are attached in OnEnable and
 * removed in OnDisable. The connect button starts Facebook login, grants hcOnLoigIn hard coins and
 * closes the window; the close button only closes it.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;


public class FacebookReminderWindow : GFFWindow
{
	public RebornButton connectFacebookButton;

	public Text hcRewardText;

	/// <summary>
	/// Hard coins granted on connecting, also shown in hcRewardText; the default 5 displays as +5.
	/// </summary>
	public int hcOnLoigIn = 5;

	protected override void Awake()
	{
		base.Awake();
		closeIfBackgroundIsClicked = false;
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		if(connectFacebookButton)
			connectFacebookButton.OnClickEvent += OnClickFacebookButton;

		if(closeButton != null)
			closeButton.OnClickEvent += OnClickClose;

		hcRewardText.text = string.Format( "+{0}", hcOnLoigIn );
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		if(connectFacebookButton != null){
			connectFacebookButton.OnClickEvent -= OnClickFacebookButton;
		}

		if(closeButton != null)
			closeButton.OnClickEvent -= OnClickClose;
	}

	public override void Close(bool _withAnimation)
	{
		base.Close(_withAnimation);
	}

	private void OnClickFacebookButton(GameObject _source){
		GameFSM.Instance.LoginWithFacebook(null);
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, hcOnLoigIn, null, false, true, true);
		Close(true);
	}

	private void OnClickClose(GameObject _source){
		Close(true);
	}
}
