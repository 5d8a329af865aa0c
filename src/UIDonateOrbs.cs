/*
 * Runs a panel where the player moves orbs from an offer list into a few donation slots and then
 * donates them to a clan member's orb request. Initialize binds the panel to a UIOrbRequest,
 * resets the counters and wires the slot events. It also asks the online manager how much this
 * player has already given to that requester, and once that answer arrives Update keeps clamping
 * the cap against it. Adding an orb subtracts it from OrbManager at once and removing it adds it
 * back, so closing the panel refunds whatever is still slotted. Donating sends one request per
 * filled slot and, on success, closes the panel without a refund.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UIDonateOrbs : MonoBehaviour, IRefreshContent
{
	/// <summary>
	/// Cap on the orb value this player may give to the current request. Initialize resets it from
	/// OrbRequest.GetCalculatedMaxDonation, and Update can lower it but never raises it.
	/// </summary>
	public int maxDonations = 5;

	[SerializeField] public Text orbsDonatedText;
	[SerializeField] public Text donateButtonText;
	[SerializeField] public RebornButton donateButton;
	[SerializeField] public RebornButton closeButton;

	[SerializeField] public List<ClanChatOrbsTemplate> orbsTemplate = new List<ClanChatOrbsTemplate>();
	[SerializeField] public List<ClanChatOrbsTemplate> donationTemplate = new List<ClanChatOrbsTemplate>();

	public bool isOpen = false;
	private UIOrbRequest uiOrbRequest;
	/// <summary>
	/// Value this player has already donated to this requester, as reported by the server, in orb
	/// units (SMALL 1, MEDIUM 3, BIG 5).
	/// </summary>
	private int donatedSoFar = 0;
	/// <summary>
	/// Value sitting in the slots that has not been sent yet, in the same orb units.
	/// </summary>
	private int currentDonation = 0;
	private int greenOrbsDonated = 0;
	private int blueOrbsDonated = 0;
	private int orangeOrbsDonated = 0;
	private int pinkOrbsDonated = 0;
	private string currentOrbsDonationId = string.Empty;
	/// <summary>
	/// Stays false until GetMyOrbDonations succeeds, so Update does not clamp the cap against a
	/// donatedSoFar that is still 0.
	/// </summary>
	private bool donatedSoFarIsSet = false;

	public void Update()
	{
		if (uiOrbRequest != null)
		{
			int totalDonated = uiOrbRequest.RequestData.totalDonated;
			int totalRequested = uiOrbRequest.RequestData.totalRequested;

			if (donatedSoFarIsSet)
			{
				// When the remaining need fits within the cap, the cap drops to that need plus
				// this player's past donations. Example: requested 10, donated 7, cap 5,
				// donatedSoFar 0 gives 3 + 0 = 3 < 5, so the cap becomes 3. With donatedSoFar 2 it
				// gives 5, and the cap stays 5.
				if ((totalRequested - totalDonated) <= maxDonations)
				{
					int maxDonationsAux = maxDonations;
					maxDonationsAux = (totalRequested - totalDonated) + donatedSoFar;

					if (maxDonationsAux < maxDonations)
					{
						maxDonations = maxDonationsAux;
					}

					// A cap of 0 skips the refresh, so the offer list stays as last drawn.
					if (maxDonations == 0)
					{
						return;
					}

					RefreshOrbsWithDonationLimit();
				}
				else
				{
					RefreshOrbsWithDonationLimit();
				}
			}
		}
	}

	public void Initialize(object payload)
	{
		uiOrbRequest = (UIOrbRequest)payload;

		// Reopening for the same message keeps the slots as they are. Switching to another message
		// first returns the slotted orbs to the player's stock.
		if (isOpen)
		{
			if (currentOrbsDonationId == uiOrbRequest.MessageId)
			{
				return;
			}
			else
			{
				CleanDonationsAndAddOrbsToTheUser(true);
			}
		}

		currentOrbsDonationId = uiOrbRequest.MessageId;

		isOpen = true;
		gameObject.SetActive(true);

		// Counters reset here, before the server lookup, because its callback may answer frames
		// later.
		maxDonations = OrbRequest.GetCalculatedMaxDonation();
		donatedSoFarIsSet = false;
		donatedSoFar = 0;
		currentDonation = 0;

		if (uiOrbRequest != null && uiOrbRequest.RequestData != null && Clan.Current != null)
		{
			GFFOnlineManager.Instance.GetMyOrbDonations(Clan.Current.teamId, uiOrbRequest.RequestData.playerId,
				delegate (int orbsDonated, bool success)
				{
					if (success)
					{
						donatedSoFar = orbsDonated;
						donatedSoFarIsSet = true;
					}
				});
		}

		// Set up Orbs
		for (int k = 0; k < orbsTemplate.Count; k++)
		{
			// Removing the handler before adding it keeps one subscription per template when
			// Initialize runs again.
			orbsTemplate[k].OnAddedOrbs -= OnAddOrbsClicked;
			orbsTemplate[k].OnAddedOrbs += OnAddOrbsClicked;
			orbsTemplate[k].Initialize(orbsTemplate[k].type, orbsTemplate[k].size);
		}

		// Set up Donation template
		for (int k = 0; k < donationTemplate.Count; k++)
		{
			donationTemplate[k].OnRemoveOrbs -= OnRemoveOrbsClicked;
			donationTemplate[k].OnRemoveOrbs += OnRemoveOrbsClicked;
			donationTemplate[k].Initialize(donationTemplate[k].type, donationTemplate[k].size);
		}

		RefreshOrbsWithDonationLimit();
	}

	public void OnEnable()
	{
		donateButton.OnClickEvent += OnDonateButtonClicked;
		closeButton.OnClickEvent += OnCloseButtonClicked;
	}

	public void OnDisable()
	{
		// Remove Orbs
		for (int k = 0; k < orbsTemplate.Count; k++)
		{
			orbsTemplate[k].OnAddedOrbs -= OnAddOrbsClicked;
		}

		// Remove Donation template
		for (int k = 0; k < donationTemplate.Count; k++)
		{
			donationTemplate[k].OnRemoveOrbs -= OnRemoveOrbsClicked;
		}

		donateButton.OnClickEvent -= OnDonateButtonClicked;
		closeButton.OnClickEvent -= OnCloseButtonClicked;
	}

	/// <summary>
	/// Returns the last entry that matches both color and size, or null when none does.
	/// </summary>
	private ClanChatOrbsTemplate SearchInTableTheDonation(List<ClanChatOrbsTemplate> _list, OrbManager.OrbColor _type, OrbManager.OrbSize _size)
	{
		ClanChatOrbsTemplate clanChatOrbDonation = null;

		for (int k = 0; k < _list.Count; k++)
		{
			if (_list[k].type == _type &&
				_list[k].size == _size)
			{
				clanChatOrbDonation = _list[k];
			}
		}

		return clanChatOrbDonation;
	}


	public void RefreshOrbsWithDonationLimit()
	{
		// beforeDonation is the value still allowed. Example: cap 5, donatedSoFar 1 and
		// currentDonation 3 leave 1, so only SMALL orbs (1) stay active while MEDIUM (3) and BIG
		// (5) are deactivated. The label then reads 4/5.
		int beforeDonation = maxDonations - donatedSoFar - currentDonation;
		orbsDonatedText.text = string.Format("{0}/{1}", (donatedSoFar + currentDonation).ToString(), maxDonations.ToString());

		for (int k = 0; k < orbsTemplate.Count; k++)
		{
			int orbValue = 0;

			switch (orbsTemplate[k].size)
			{
				case OrbManager.OrbSize.SMALL:

					orbValue = 1;

					break;

				case OrbManager.OrbSize.MEDIUM:

					orbValue = 3;

					break;

				case OrbManager.OrbSize.BIG:

					orbValue = 5;

					break;
			}

			if (orbValue > beforeDonation)
			{
				orbsTemplate[k].DeActivate(false, true);
			}
			else
			{
				orbsTemplate[k].Activate();
			}
		}

		// The button is disabled only when the total is strictly over the cap, so a total exactly
		// at the cap can still be donated.
		if ((donatedSoFar + currentDonation) > maxDonations)
		{
			donateButton.interactable = false;
		}
		else
		{
			donateButton.interactable = true;
		}
	}

	/// <summary>
	/// Copies a filled slot into the empty slot just before it and expires the source. A slot two
	/// places past a gap moves only one place per call.
	/// </summary>
	private void RefreshDonationListWithEmptySlots()
	{
		for (int k = 1; k < donationTemplate.Count; k++)
		{
			if (!donationTemplate[k - 1].isFull && donationTemplate[k].isFull)
			{
				donationTemplate[k - 1].type = donationTemplate[k].type;
				donationTemplate[k - 1].size = donationTemplate[k].size;
				donationTemplate[k - 1].quantity = donationTemplate[k].quantity;
				donationTemplate[k - 1].Initialize(donationTemplate[k - 1].type, donationTemplate[k - 1].size);

				donationTemplate[k].Expired();
			}
		}
	}

	private void OnAddOrbsClicked(OrbManager.OrbColor _type, OrbManager.OrbSize _size)
	{
		ClanChatOrbsTemplate existingSlot = SearchInTableTheDonation(donationTemplate, _type, _size);

		// Refuses an orb when every slot is full and no full slot already holds this color and
		// size. A matching full slot can still stack.
		if ((existingSlot == null || !existingSlot.isFull) && donationTemplate.TrueForAll(t => t.isFull))
		{
			return;
		}

		int orbAmount = 0;

		switch (_size)
		{
			case OrbManager.OrbSize.SMALL:

				orbAmount = 1;

				break;

			case OrbManager.OrbSize.MEDIUM:

				orbAmount = 3;

				break;

			case OrbManager.OrbSize.BIG:

				orbAmount = 5;

				break;
		}

		switch (_type)
		{
			case OrbManager.OrbColor.BLUE:

				blueOrbsDonated += orbAmount;

				break;

			case OrbManager.OrbColor.ORANGE:

				orangeOrbsDonated += orbAmount;

				break;

			case OrbManager.OrbColor.GREEN:

				greenOrbsDonated += orbAmount;

				break;

			case OrbManager.OrbColor.PINK:

				pinkOrbsDonated += orbAmount;

				break;
		}

		// Stock drops immediately, and the offer template is reinitialized to show the new count.
		currentDonation += orbAmount;
		SubstractOrbs(_type, _size);

		ClanChatOrbsTemplate orbTemplateAux = SearchInTableTheDonation(orbsTemplate, _type, _size);

		if (orbTemplateAux != null)
		{
			orbTemplateAux.Initialize(_type, _size);
		}

		ClanChatOrbsTemplate orbDonationAux = SearchInTableTheDonation(donationTemplate, _type, _size);

		// Stacks onto the matching filled slot, or else takes the first empty slot. The guard
		// above ensures an empty slot exists whenever this branch runs.
		if (orbDonationAux != null && orbDonationAux.isFull)
		{
			orbDonationAux.quantity += 1;
			orbDonationAux.Initialize(_type, _size);
		}
		else
		{
			for (int k = 0; k < donationTemplate.Count; k++)
			{
				if (!donationTemplate[k].isFull)
				{
					donationTemplate[k].quantity += 1;
					donationTemplate[k].Initialize(_type, _size);
					break;
				}
			}
		}

		RefreshOrbsWithDonationLimit();
	}

	private void OnRemoveOrbsClicked(OrbManager.OrbColor _type, OrbManager.OrbSize _size)
	{
		int orbAmount = 0;

		switch (_size)
		{
			case OrbManager.OrbSize.SMALL:

				orbAmount = 1;

				break;

			case OrbManager.OrbSize.MEDIUM:

				orbAmount = 3;

				break;

			case OrbManager.OrbSize.BIG:

				orbAmount = 5;

				break;
		}

		switch (_type)
		{
			case OrbManager.OrbColor.BLUE:

				blueOrbsDonated += orbAmount;

				break;

			case OrbManager.OrbColor.ORANGE:

				orangeOrbsDonated += orbAmount;

				break;

			case OrbManager.OrbColor.GREEN:

				greenOrbsDonated += orbAmount;

				break;

			case OrbManager.OrbColor.PINK:

				pinkOrbsDonated += orbAmount;

				break;
		}

		// Reverses an add: returns one orb to stock, takes one from the slot, gives one back to
		// the offer template, then compacts the slots.
		currentDonation -= orbAmount;
		AddOrbs(_type, _size);

		ClanChatOrbsTemplate orbDonationAux = SearchInTableTheDonation(donationTemplate, _type, _size);
		// Both lookups are dereferenced directly, so a slot and an offer template must exist for
		// this color and size.
		orbDonationAux.quantity -= 1;
		orbDonationAux.Initialize(_type, _size);

		ClanChatOrbsTemplate orbTemplateAux = SearchInTableTheDonation(orbsTemplate, _type, _size);
		orbTemplateAux.quantity += 1;
		orbTemplateAux.Initialize(_type, _size);

		RefreshOrbsWithDonationLimit();

		RefreshDonationListWithEmptySlots();
	}

	private void AddOrbs(OrbManager.OrbColor _type, OrbManager.OrbSize _size)
	{
		OrbCollection orbCollection = new OrbCollection(_type, _size);
		OrbManager.Instance.Add(orbCollection);
	}

	private void SubstractOrbs(OrbManager.OrbColor _type, OrbManager.OrbSize _size)
	{
		// OrbManager.Substract takes an array, so the single orb is wrapped in a one-element
		// array.
		OrbCollection[] orbCollection = new OrbCollection[1];
		OrbCollection orbSubstract = new OrbCollection(_type, _size);
		orbCollection[0] = orbSubstract;

		OrbManager.Instance.Substract(orbCollection);
	}

	/// <summary>
	/// With _addOrbs true, each slot's quantity is replayed as single AddOrbs calls, returning the
	/// orbs that were taken from stock when slotted. The slot fields are then reset directly.
	/// </summary>
	private void CleanDonationsAndAddOrbsToTheUser(bool _addOrbs)
	{
		for (int k = 0; k < donationTemplate.Count; k++)
		{
			if (donationTemplate[k].isFull)
			{
				if (_addOrbs)
				{
					for (int i = 0; i < donationTemplate[k].quantity; i++)
					{
						AddOrbs(donationTemplate[k].type, donationTemplate[k].size);
					}
				}

				donationTemplate[k].quantity = 0;
				donationTemplate[k].type = OrbManager.OrbColor.NONE;
				donationTemplate[k].size = OrbManager.OrbSize.NONE;
				donationTemplate[k].isFull = false;
			}
		}
	}

	private void OnCloseButtonClicked(GameObject _source)
	{
		Close(true);
	}

	/// <summary>
	/// Called with false after a successful donation, because those orbs are gone for good. The
	/// close button passes true to refund them.
	/// </summary>
	public void Close(bool _addOrbs)
	{
		isOpen = false;
		CleanDonationsAndAddOrbsToTheUser(_addOrbs);
		currentDonation = 0;
		gameObject.SetActive(false);
	}

	private void OnDonateButtonClicked(GameObject _source)
	{
		// Sends one DonateOrbs request per filled slot, with the value = quantity × size value (2
		// MEDIUM gives 6). The first successful callback closes the panel and clears every slot.
		// The analytics event fires immediately for each slot, whatever the server result.
		for (int k = 0; k < donationTemplate.Count; k++)
		{
			if (donationTemplate[k].isFull)
			{
				int orbAmount = 0;

				switch (donationTemplate[k].size)
				{
					case OrbManager.OrbSize.SMALL:

						orbAmount = 1;

						break;

					case OrbManager.OrbSize.MEDIUM:

						orbAmount = 3;

						break;

					case OrbManager.OrbSize.BIG:

						orbAmount = 5;

						break;
				}

				int orbsDonated = donationTemplate[k].quantity * orbAmount;
				int maxDonationsAux = maxDonations;

				GFFOnlineManager.Instance.DonateOrbs(Clan.Current.teamId, uiOrbRequest.RequestData.playerId, uiOrbRequest.RequestData.messageId, donationTemplate[k].type, orbsDonated, maxDonationsAux,
					delegate (int successfullyDonated, bool success)
					{
						if (success)
						{
							Close(false);
							SaveGameManager.Instance.SaveGame();
						}
					});

				EventTracker.Instance.DonateOrbs(donationTemplate[k].quantity, donationTemplate[k].type, donationTemplate[k].size);
			}
		}
	}

	public void RefreshContent(object payload)
	{

	}

	void EnableDonateButton(bool state)
	{
		donateButton.interactable = state;
		// Drops only the alpha to 0.15 when disabled and keeps the text's RGB.
		donateButtonText.color = new Color(donateButtonText.color.r, donateButtonText.color.g, donateButtonText.color.b, state == false ? 0.15f : 1);
	}
}
