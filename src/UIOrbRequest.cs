/*
 * Shows one clan member's orb request in chat: name, progress bar, count, custom message and a
 * donate button. RefreshContent stores the OrbRequest that other code reads through RequestData.
 * AddOrbs raises the donated total, capped at the requested total, and redraws. A donate click
 * passes this row to the enclosing UIClanChat only while the request is younger than a fixed age;
 * otherwise it just disables the button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class UIOrbRequest : MonoBehaviour, IRefreshContent, IExpandable
{
	public Image barInit;
	public Image barEnd;
	[SerializeField]
	private Text playerNameText = null;

	[SerializeField]
	private Slider progressBar = null;

	[SerializeField]
	private Text progressText = null;

	[SerializeField]
	private RebornButton donateButton = null;

	[SerializeField]
	private Text userMessage;

	private OrbRequest requestData = null;
	private string messageId = null;

	private bool isYourRequest = false;

	private bool firstRefresh = true;

	private void OnEnable()
	{
		donateButton.OnClickEvent += DonateButton_OnClickEvent;
	}

	private void OnDisable()
	{
		donateButton.OnClickEvent -= DonateButton_OnClickEvent;
	}
	public string MessageId
	{
		get { return messageId; }
		set { messageId = value; }
	}

	public OrbManager.OrbColor OrbColor
	{
		get { return requestData.orbColor; }
	}

	public OrbRequest RequestData
	{
		get { return requestData; }
	}

	public void SetExpanded(bool state)
	{

	}

	public void SetExpandedCallback(Action<Transform> callback)
	{

	}

	public void RefreshContent(object payload)
	{
		OrbRequest refreshData = (OrbRequest)payload;
		barInit.gameObject.SetActive(false);
		barEnd.gameObject.SetActive(false);
		if (refreshData != null)
		{
			requestData = refreshData;

			playerNameText.text = refreshData.playerName;
			playerNameText.ArabicFix();

			// Maps progress onto 0.01–1 so a request with nothing donated still shows a sliver: 0
			// of 20 gives 0.01, 10 of 20 gives 0.505 and 20 of 20 gives 1.
			progressBar.value = (float)refreshData.totalDonated / (float)refreshData.totalRequested * 0.99f + 0.01f; ;
			progressText.text = string.Format("{0} / {1}", refreshData.totalDonated, refreshData.totalRequested);

			if (firstRefresh)
			{
				firstRefresh = false;
			}

			barInit.gameObject.SetActive(progressBar.value > 0);
			// The end cap shows only when the bar value equals 1 exactly.
			barEnd.gameObject.SetActive(progressBar.value == 1);

			userMessage.text = refreshData.customMessage;
			userMessage.ArabicFix();

			SetupButtons();
		}
	}

	public void OnToggleExpanded(bool state)
	{
		SetExpanded(state);
	}

	public void DonateButton_OnClickEvent(GameObject _source)
	{
		// Measures the age of the request in days from UTC now and compares it with a fixed
		// threshold.
		if ((DateTime.UtcNow - requestData.time).TotalDays <= 0.4583333134651184f)
		{
			UIClanChat parent = GetComponentInParent<UIClanChat>();
			if (parent != null)
			{
				parent.OnDonateButton(this);
			}
		}
		else
		{
			SetDonateActive(false);
		}
	}

	public void AddOrbs(int amount)
	{
		requestData.totalDonated += amount;
		if (requestData.totalDonated > requestData.totalRequested)
		{
			requestData.totalDonated = requestData.totalRequested;
		}

		RefreshContent(requestData);
	}

	public void SetDonateActive(bool state)
	{
		donateButton.interactable = state;
	}

	private void SetupButtons()
	{
		if (Clan.CurrentMember != null && Clan.CurrentMember.id == requestData.playerId)
		{
			isYourRequest = true;
		}
		else
		{
			isYourRequest = false;
		}

		// The player's own requests and requests that are already filled cannot take donations.
		if (isYourRequest || requestData.totalDonated >= requestData.totalRequested)
		{
			SetDonateActive(false);
		}
		else
		{
			SetDonateActive(true);
		}
	}
}
