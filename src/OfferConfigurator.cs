/*
 * Editor for shop offers. The layout dropdown decides which of the three offer templates, the
 * discount field and the background picker are shown. CreateReward gathers the templates' content
 * together with the discount, layout and background into the offer's content. OnEnable resets the
 * offer's properties with an expiry ten days after server time and hooks all UI events, and
 * OnDisable unhooks them. SetAnOffer loads stored content back into the controls, ValidateOffer
 * checks what the current layout needs, and SaveOffer serializes valid content and sends it to the
 * server. Any template change or layout switch raises OnSomethingChange and resets the discount
 * field's colour.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class OfferConfigurator : MonoBehaviour
{
	public delegate void SomethingChange();

	/// <summary>
	/// Prefix joined to a dropdown option's text to form the background path.
	/// </summary>
	private const string BASE_BG_IMAGES_PATH = "gladiators-heroes/EventPosters/";

	public OfferConfiguratorSelectWindow selectWindow;

	public RebornButton layoutButton;

	public RebornButton backgroundButton;

	public Dropdown layout;

	public Dropdown bgOffer;

	public InputField discount;

	public GameObject discountGameObject;

	public GameObject bgGameObject;

	public Image discountBg;

	public Color regularColor;

	public Color invalidColor;

	public Color validColor;

	public OfferConfiguratorTemplate template1;

	public OfferConfiguratorTemplate template2;

	public OfferConfiguratorTemplate template3;

	public GameOffer offer;

	public OfferConfiguratorResponseWindow responseWindow;

	/// <summary>
	/// Parsed from the discount field; it is 0 whenever the text isn't a whole number.
	/// </summary>
	private int discountValue;

	/// <summary>
	/// Stays null until a background option with non-empty text is chosen.
	/// </summary>
	private string bgPath;

	private GameOfferContent.GameOffersWindowLayout currentLayout;

	public event SomethingChange OnSomethingChange;

	public void OnEnable()
	{
		// The properties are recreated on every enable, so the expiry is ten days from the server
		// time at that moment.
		offer.properties = new GameOfferProperties();
		offer.properties.expireDate = TimeManager.Instance.GetServerTime().AddDays(10.0);
		layout.onValueChanged.AddListener(OnLayoutChange);
		discount.onValueChanged.AddListener(OnDiscountChange);
		bgOffer.onValueChanged.AddListener(OnBgValueChange);
		template1.OnSomethingChange += OnValueChange;
		template2.OnSomethingChange += OnValueChange;
		template3.OnSomethingChange += OnValueChange;
		layoutButton.OnClickEvent += OnLayourSelectButtonClicked;
		backgroundButton.OnClickEvent += OnBackgroundSelectButtonClicked;
	}

	public void OnDisable()
	{
		layout.onValueChanged.RemoveListener(OnLayoutChange);
		bgOffer.onValueChanged.RemoveListener(OnBgValueChange);
		discount.onValueChanged.RemoveListener(OnDiscountChange);
		template1.OnSomethingChange -= OnValueChange;
		template2.OnSomethingChange -= OnValueChange;
		template3.OnSomethingChange -= OnValueChange;
		layoutButton.OnClickEvent -= OnLayourSelectButtonClicked;
		backgroundButton.OnClickEvent -= OnBackgroundSelectButtonClicked;
	}

	/// <summary>
	/// Fills the offer's existing content object and returns that same object. Templates 2 and 3
	/// are read even for single-offer layouts.
	/// </summary>
	public GameOfferContent CreateReward()
	{
		offer.content.offer1 = template1.CreateContent();
		offer.content.offer2 = template2.CreateContent();
		offer.content.offer3 = template3.CreateContent();
		offer.content.percentageOfSavings = discountValue;
		offer.content.windowLayout = currentLayout;
		offer.content.backgroundImagePath = bgPath;
		return offer.content;
	}

	/// <summary>
	/// Saves the offer's content, once it is valid, to the server's shop offers, the collection an offer's content is
	/// read from (GameOffer.Initialize) by the id the server gives it; the response window shows the answer.
	/// </summary>
	public void SaveOffer()
	{
		if (ValidateOffer())
		{
			string json = GFFSerializator<GameOfferContent>.Serialize(CreateReward(), TypeNameHandling.None);
			GFFOnlineManager.Instance.SetCollectionEntry<GameOfferContent>(OnlineMessagesAdminMenu.SHOP_OFFERS_COLLECTION_NAME, json, null, (_response) => responseWindow.Open(_response, true));
		}
	}

	/// <summary>
	/// Three-offer layouts need all three templates to be valid, and &amp;&amp; stops at the first
	/// invalid one. CUSTOMIZABLE needs only the first template and skips the discount check.
	/// </summary>
	public bool ValidateOffer()
	{
		bool result = false;
		if (currentLayout == GameOfferContent.GameOffersWindowLayout.THREEOFFERS || currentLayout == GameOfferContent.GameOffersWindowLayout.THREEOFFERSCROLL)
		{
			result = (template1.ValidateOffer() && template2.ValidateOffer() && template3.ValidateOffer());
		}
		else if (currentLayout == GameOfferContent.GameOffersWindowLayout.CUSTOMIZABLE)
		{
			result = template1.ValidateOffer();
		}
		else
		{
			bool discountIsValid = true;
			// These three layouts require a non-zero discount and colour the field as valid or
			// invalid. ITEMSSCROOL and ITEMSSCROLLWITHBOOSTER check only the first template.
			if (currentLayout == GameOfferContent.GameOffersWindowLayout.HIGHLITEDSTATUEBOOSTER || currentLayout == GameOfferContent.GameOffersWindowLayout.HIGHLITEDSTATUECONTENT || currentLayout == GameOfferContent.GameOffersWindowLayout.UNLOCKCLASS)
			{
				if (discountValue == 0)
				{
					discountIsValid = false;
					discountBg.color = invalidColor;
				}
				else
				{
					discountBg.color = validColor;
				}
			}
			result = (template1.ValidateOffer() && discountIsValid);
		}
		return result;
	}

	/// <summary>
	/// Maps each stored layout to its dropdown index, 1 to 8, the same indexes OnLayoutChange uses.
	/// Setting layout.value to a different index fires OnLayoutChange, which hides every part and
	/// initializes the templates empty. The Initialize calls that follow then load the stored
	/// content.
	/// </summary>
	public void SetAnOffer(GameOfferContent _offer)
	{
		switch (_offer.windowLayout)
		{
		case GameOfferContent.GameOffersWindowLayout.HIGHLITEDSTATUECONTENT:
			currentLayout = GameOfferContent.GameOffersWindowLayout.HIGHLITEDSTATUECONTENT;
			layout.value = 1;
			template1.Initialize(currentLayout, _offer.offer1);
			discount.text = _offer.percentageOfSavings.ToString();
			discountGameObject.SetActive(true);
			break;
		case GameOfferContent.GameOffersWindowLayout.HIGHLITEDSTATUEBOOSTER:
			layout.value = 2;
			currentLayout = GameOfferContent.GameOffersWindowLayout.HIGHLITEDSTATUEBOOSTER;
			template1.Initialize(currentLayout, _offer.offer1);
			discount.text = _offer.percentageOfSavings.ToString();
			discountGameObject.SetActive(true);
			break;
		case GameOfferContent.GameOffersWindowLayout.ITEMSSCROOL:
			layout.value = 3;
			currentLayout = GameOfferContent.GameOffersWindowLayout.ITEMSSCROOL;
			template1.Initialize(currentLayout, _offer.offer1);
			break;
		case GameOfferContent.GameOffersWindowLayout.ITEMSSCROLLWITHBOOSTER:
			layout.value = 4;
			currentLayout = (currentLayout = GameOfferContent.GameOffersWindowLayout.ITEMSSCROLLWITHBOOSTER);
			template1.Initialize(currentLayout, _offer.offer1);
			break;
		case GameOfferContent.GameOffersWindowLayout.THREEOFFERS:
			layout.value = 5;
			currentLayout = GameOfferContent.GameOffersWindowLayout.THREEOFFERS;
			template1.Initialize(currentLayout, _offer.offer1);
			template2.Initialize(currentLayout, _offer.offer2);
			template3.Initialize(currentLayout, _offer.offer3);
			bgGameObject.SetActive(true);
			// Only this layout copies the stored background choice back into the dropdown.
			SetBgOptionInDropDown(_offer.backgroundImagePath);
			break;
		case GameOfferContent.GameOffersWindowLayout.THREEOFFERSCROLL:
			layout.value = 6;
			currentLayout = GameOfferContent.GameOffersWindowLayout.THREEOFFERSCROLL;
			template1.Initialize(currentLayout, _offer.offer1);
			template2.Initialize(currentLayout, _offer.offer2);
			template3.Initialize(currentLayout, _offer.offer3);
			break;
		case GameOfferContent.GameOffersWindowLayout.UNLOCKCLASS:
			layout.value = 7;
			currentLayout = GameOfferContent.GameOffersWindowLayout.UNLOCKCLASS;
			template1.Initialize(currentLayout, _offer.offer1);
			discount.text = _offer.percentageOfSavings.ToString();
			discountGameObject.SetActive(true);
			break;
		case GameOfferContent.GameOffersWindowLayout.CUSTOMIZABLE:
			layout.value = 8;
			currentLayout = GameOfferContent.GameOffersWindowLayout.CUSTOMIZABLE;
			template1.Initialize(currentLayout, _offer.offer1);
			// The stored discount is restored into the field, but the field stays hidden for this
			// layout.
			discount.text = _offer.percentageOfSavings.ToString();
			discountGameObject.SetActive(false);
			break;
		}
	}

	private void HideAllOffers()
	{
		template1.gameObject.SetActive(false);
		template2.gameObject.SetActive(false);
		template3.gameObject.SetActive(false);
		discountGameObject.SetActive(false);
		bgGameObject.SetActive(false);
	}

	/// <summary>
	/// Picks the option whose text equals the path's last segment; for example,
	/// "gladiators-heroes/EventPosters/Arena" selects option "Arena". With no match, index 0 is
	/// chosen. When the index changes, OnBgValueChange rebuilds bgPath from the prefix and the
	/// option text.
	/// </summary>
	private void SetBgOptionInDropDown(string _bgPath)
	{
		string[] pathParts = _bgPath.Split('/');
		string imgName = pathParts[pathParts.Length - 1];
		List<Dropdown.OptionData> options = bgOffer.options;
		int selectedIndex = 0;
		int i = 0;
		int count = options.Count;
		while (i < count)
		{
			if (options[i].text == imgName)
			{
				selectedIndex = i;
				break;
			}
			i++;
		}
		bgOffer.value = selectedIndex;
	}

	private void OnBgValueChange(int _value)
	{
		// An option with empty text leaves the previous bgPath in place.
		Dropdown.OptionData optionData = bgOffer.options[_value];
		if (!string.IsNullOrEmpty(optionData.text))
		{
			bgPath = $"{"gladiators-heroes/EventPosters/"}{optionData.text}";
		}
	}

	/// <summary>
	/// Index 0, or any index outside 1 to 8, only hides everything and keeps the previous
	/// currentLayout.
	/// </summary>
	private void OnLayoutChange(int _value)
	{
		HideAllOffers();
		switch (_value)
		{
		case 1:
			currentLayout = GameOfferContent.GameOffersWindowLayout.HIGHLITEDSTATUECONTENT;
			template1.Initialize(currentLayout);
			discountGameObject.SetActive(true);
			break;
		case 2:
			currentLayout = GameOfferContent.GameOffersWindowLayout.HIGHLITEDSTATUEBOOSTER;
			template1.Initialize(currentLayout);
			discountGameObject.SetActive(true);
			break;
		case 3:
			currentLayout = GameOfferContent.GameOffersWindowLayout.ITEMSSCROOL;
			template1.Initialize(currentLayout);
			// HideAllOffers has already hidden the background picker, so this line changes nothing
			// visible.
			bgGameObject.SetActive(false);
			break;
		case 4:
			currentLayout = (currentLayout = GameOfferContent.GameOffersWindowLayout.ITEMSSCROLLWITHBOOSTER);
			template1.Initialize(currentLayout);
			break;
		case 5:
			currentLayout = GameOfferContent.GameOffersWindowLayout.THREEOFFERS;
			template1.Initialize(currentLayout);
			template2.Initialize(currentLayout);
			template3.Initialize(currentLayout);
			bgGameObject.SetActive(true);
			break;
		case 6:
			currentLayout = GameOfferContent.GameOffersWindowLayout.THREEOFFERSCROLL;
			template1.Initialize(currentLayout);
			template2.Initialize(currentLayout);
			template3.Initialize(currentLayout);
			bgGameObject.SetActive(true);
			break;
		case 7:
			currentLayout = GameOfferContent.GameOffersWindowLayout.UNLOCKCLASS;
			template1.Initialize(currentLayout);
			discountGameObject.SetActive(true);
			break;
		case 8:
			currentLayout = GameOfferContent.GameOffersWindowLayout.CUSTOMIZABLE;
			template1.Initialize(currentLayout);
			break;
		}
		OnValueChange();
	}

	private void OnDiscountChange(string _value)
	{
		// TryParse sets discountValue to 0 when parsing fails; for example, "" or "15%" gives 0,
		// while "15" gives 15.
		int.TryParse(_value, out discountValue);
	}

	private void OnBackgroundSelectButtonClicked(GameObject _source)
	{
		selectWindow.Open(bgOffer);
	}

	private void OnLayourSelectButtonClicked(GameObject _source)
	{
		selectWindow.Open(layout);
	}

	/// <summary>
	/// Resetting the colour means a valid or invalid mark from ValidateOffer lasts only until the
	/// next edit.
	/// </summary>
	private void OnValueChange()
	{
		if (this.OnSomethingChange != null)
		{
			this.OnSomethingChange();
		}
		discountBg.color = regularColor;
	}
}
