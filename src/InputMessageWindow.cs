/*
 * Collects a free-text message in a window and reports it through a callback: true with the text
 * on send, false on cancel. Button handlers are attached in Open and detached in Close, so
 * reopening does not stack them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InputMessageWindow : GFFWindow
{
	public InputField message;
	public RebornButton cancelButton;
	public RebornButton sendButton;

	public string defaultMessageLocalizationKey;

	/// <summary>
	/// Replaced on every Open; each button press invokes it once before the window closes.
	/// </summary>
	System.Action<bool, string> callback;
	
	public void Open(System.Action<bool, string> _callback)
	{
		base.Open();
		
		//store callback
		callback = _callback;
		
		//add receivers
		cancelButton.OnClickEvent += OnCloseButtonClicked;
		sendButton.OnClickEvent += OnSendButtonClicked;
		
		message.text = string.Empty;
		message.placeholder.enabled = true;
	}
	
	private void OnSendButtonClicked(GameObject _source)
	{
		// An empty message is replaced by the localized default text, but only when a key is set.
		if(string.IsNullOrEmpty(message.text) && !string.IsNullOrEmpty(defaultMessageLocalizationKey))
			message.text = RebornLocalization.Get(defaultMessageLocalizationKey);
			
		callback(true, message.text);
		
		Close(true);
	}
	
	private void OnCloseButtonClicked(GameObject _source)
	{
		// Cancel reports the typed text before clearing it.
		callback(false, message.text);
		message.text = string.Empty;
		
		Close(true);
	}

	public override void Close (bool _withAnimation = true)
	{
		base.Close (_withAnimation);
		
		cancelButton.OnClickEvent -= OnCloseButtonClicked;
		sendButton.OnClickEvent -= OnSendButtonClicked;
	}
}
