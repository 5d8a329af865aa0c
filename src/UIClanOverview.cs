/*
 * Fills a clan panel from a Clan payload (name texts, banner, fame, power, member count,
 * description, language, minimum fame, ID, ranking and the join button) and lays out member cards
 * across rows cloned from a template. RefreshContent is the entry point, and OnEnable calls it
 * with Clan.Current when useCurrentClan is set. RefreshContent calls SetupRows, which also sets
 * isClanMaster; the edit button reads that value afterwards. Setup must run before rows are built,
 * because it seeds the row list with the template itself. The join and share handlers act on the
 * clanData stored by the last non-null refresh, and the row-click handler compares it with the
 * current clan.
 */
using GameSparks.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIClanOverview : MonoBehaviour, IRefreshContent
{
	/// <summary>
	/// When set, each re-enable after setup refreshes from Clan.Current without waiting for a
	/// payload.
	/// </summary>
	[SerializeField] private bool useCurrentClan;
	[SerializeField] private Button editButton;
	[SerializeField] private Text[] clanName;
	[SerializeField] private UIClanBanner clanBanner;
	[SerializeField] private Text clanFame;
	[SerializeField] private Text clanPower;
	[SerializeField] private Text clanMembers;
	[SerializeField] private Text description;
	[SerializeField] private Text language;
	[SerializeField] private InputField idInputField;
	[SerializeField] private GameObject rowTemplate;
	[SerializeField] private Image permissionImage;
	[SerializeField] private Text minFameText;
	[SerializeField] private GameObject expandedBlock;
	[SerializeField] private LayoutElement layoutElement;
	[SerializeField] private Button joinButton;
	[SerializeField] private Text joinText;
	[SerializeField] private RectTransform descRect;
	[SerializeField] private RectTransform descRect2;
	[SerializeField] private Text clanRanking;
	[SerializeField] private Image highlight;
	[SerializeField] private RebornButton rowButton;

	/// <summary>
	/// Last non-null Clan passed to RefreshContent; the join and share handlers do nothing while it
	/// is null.
	/// </summary>
	private Clan clanData;
	private bool isSetup;
	/// <summary>
	/// Rows in use so far, with the template counted as row 0; it only grows, so cloned rows are
	/// hidden, never removed.
	/// </summary>
	private int rowCount = 1;
	/// <summary>
	/// Row objects in row order: index 0 is the template added by Setup, and later entries are
	/// clones.
	/// </summary>
	private List<GameObject> rows = new List<GameObject>();
	/// <summary>
	/// Set by SetupRows when the local player's card is a clan master; RefreshContent reads it for
	/// the edit button.
	/// </summary>
	private bool isClanMaster;
	private bool disableClanVisit = false;


	/// <summary>
	/// Setup may already have run if RefreshContent was called before Awake, hence the guard.
	/// </summary>
	private void Awake()
	{
		if (!isSetup)
		{
			Setup();
		}
	}

	private void OnEnable()
	{
		if (isSetup)
		{
			foreach (GameObject obj in rows)
			{
				UIClanMember[] members = obj.GetComponentsInChildren<UIClanMember>(true);
				foreach (UIClanMember m in members)
					if (m.IsExpanded)
					{
					}
			}

			// Awake runs before the first OnEnable, so isSetup is already true here on the first
			// enable.
			if (useCurrentClan)
			{
				RefreshContent(Clan.Current);
			}
		}

		// Subscribed on enable and removed on disable, so a hidden panel ignores row clicks and
		// handlers do not stack.
		if (rowButton != null)
		{
			rowButton.OnClickEvent += RowButton_OnClickEvent;
		}
	}

	private void OnDisable()
	{
		if (rowButton != null)
		{
			rowButton.OnClickEvent -= RowButton_OnClickEvent;
		}
	}

	/// <summary>
	/// A null payload leaves every field unchanged; a payload that is not a Clan makes the cast
	/// throw.
	/// </summary>
	public void RefreshContent(object payload)
	{
		if (!isSetup)
		{
			Setup();
		}

		Clan c = (Clan)payload;

		if (c != null)
		{
			clanData = c;

			foreach (Text t in clanName)
			{
				t.text = c.teamName;
				t.ArabicFix();
			}

			if (clanBanner != null)
			{
				clanBanner.RefreshContent(c.bannerBase64, Clan.CalculateLevel(c.xp));
			}

			if (clanFame != null)
			{
				// When leaderboardRank is 0 the fame shown is Clan.Current's rather than the
				// payload's; with no current clan the text is left unchanged.
				if (c.leaderboardRank != 0)
				{
					clanFame.text = c.totalFame.ToString();
				}
				else if (Clan.Current != null)
				{
					clanFame.text = Clan.Current.totalFame.ToString();
				}
			}

			if (clanPower != null)
			{
				clanPower.text = c.totalPower.ToString();
			}

			if (clanMembers != null)
			{
				// The member cap is Clan.MAX_MEMBERS, e.g. 12 members shows "12 / 50".
				clanMembers.text = string.Format("{0} / {1}", c.members != null ? c.members.Count : 0, Clan.MAX_MEMBERS);
			}

			// Rows are rebuilt only when there is at least one member; otherwise the earlier
			// member cards stay as they were.
			if (rowTemplate != null && c.members != null && c.members.Count > 0)
			{
				SetupRows(c.members);
			}

			if (permissionImage != null)
			{
				// The lock icon shows for clans that are not open.
				permissionImage.enabled = !c.isOpen;
			}

			if (description != null)
			{
				description.text = c.description;
				description.ArabicFix();
			}

			if (language != null)
			{
				language.text = c.language;
				language.ArabicFix();
			}

			if (minFameText != null)
			{
				if (c.minFame > 0)
				{
					minFameText.text = string.Format("Min. {0}", c.minFame);
				}

				// The label is hidden when the requirement is 0 or less; e.g. minFame 500 shows
				// "Min. 500".
				minFameText.gameObject.SetActive(c.minFame > 0);
			}

			if (editButton != null)
			{
				// isClanMaster comes from the SetupRows call above, so this must stay after it.
				editButton.gameObject.SetActive(isClanMaster);
			}

			if (idInputField != null)
			{
				idInputField.text = string.Format("#{0}", c.teamId);
			}

			if (clanRanking != null)
			{
				if (c.leaderboardRank != 0)
				{
					clanRanking.text = string.Format("{0}", c.leaderboardRank);
				}
				else if (Clan.Current != null)
				{
					// With no rank in the payload, the rank of the current clan's teamId is
					// fetched asynchronously; Unity reports a destroyed component as null, so the
					// this == null check skips a panel destroyed before the reply.
					GFFOnlineManager.Instance.GetClanLeaderboard(Clan.Current.teamId, 1, (List<Clan> clans, int ranking, bool success) => {
						if (this == null)
						{
							return;
						}

						if (success)
						{
							clanRanking.text = ranking.ToString();
						}
					});
				}
			}

			if (joinButton != null && joinText != null && minFameText != null)
			{
				// The button is reset to joinable first, because the same panel can be refreshed
				// with different clans and an earlier disabled state must not carry over.
				joinText.text = "Join";
				joinText.ArabicFix();
				joinButton.interactable = true;
				joinText.color = new Color(joinText.color.r, joinText.color.g, joinText.color.b, 1.0f);
				minFameText.color = Color.white;

				//Check if player has big enough fame to join the clan...
				if (c.minFame > 0 && c.minFame > GameFSM.userSaveGame.GetUserInfo().GetFame())
				{
					// Example: minFame 1000 with player fame 800 disables the button, dims its
					// label to alpha 0.25 and turns the min-fame text red.
					joinButton.interactable = false;
					joinText.color = new Color(joinText.color.r, joinText.color.g, joinText.color.b, 0.25f);
					minFameText.color = Color.red;
				}

				// The pending check runs only when fame allowed joining, so the fame state is not
				// overwritten with "Pending...".
				if (joinButton.interactable)
				{
					//If the clan requires a join request and we have already sent one, disable the button...
					if (c.joinRequestPending)
					{
						joinButton.interactable = false;
						joinText.text = "Pending...";
						joinText.ArabicFix();
						joinText.color = new Color(joinText.color.r, joinText.color.g, joinText.color.b, 0.5f);
					}
				}
			}
		}

	}

	public void SetHighlighted(bool state)
	{
		if (highlight != null)
			highlight.enabled = state;
	}

	public void DisableVisitClan(bool _disableVisitClan)
	{
		// Only stored here; RowButton_OnClickEvent reads it to ignore clicks.
		disableClanVisit = _disableVisitClan;
	}

	public void OnRefreshButton()
	{
		UIClan.GetMyClanAndRefresh();
	}

	/// <summary>
	/// Sizes the expanded block from the description's preferred height at the label's width,
	/// clamped to 135–225. Example: text needing 300 gives height 225, descRect 300, the block 240
	/// and a preferred panel height of 128 + 225 = 353. When collapsed the height is 128.
	/// </summary>
	public virtual void OnToggleExpanded(bool state)
	{
		if (expandedBlock != null && layoutElement != null)
		{
			expandedBlock.SetActive(state);

			// Used only when there is no description label, which gives 218 when expanded.
			float height = 90;

			if (description != null)
			{
				TextGenerator generator = new TextGenerator();
				float textHeight = generator.GetPreferredHeight(description.text, description.GetGenerationSettings(new Vector2(description.rectTransform.rect.width, float.MaxValue)));
				height = textHeight;

				if (height < 135f)
				{
					height = 135f;
				}

				if (height > 225f)
				{
					height = 225f;
				}

				RectTransform rectTrans = expandedBlock.GetComponent<RectTransform>();
				// descRect takes the unclamped text height and descRect2 the clamped one; the
				// block is 15 taller than the clamped height.
				descRect.sizeDelta = new Vector2(descRect.sizeDelta.x, textHeight);
				descRect2.sizeDelta = new Vector2(descRect2.sizeDelta.x, height);
				rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, height + 15f);
			}

			layoutElement.preferredHeight = state ? 128 + height : 128;

		}
	}

	/// <summary>
	/// The button stays disabled until the reply arrives, and the refresh in the callback restores
	/// it. A successful join to a closed clan marks the request pending, which RefreshContent shows
	/// as "Pending..."; otherwise the flag is cleared.
	/// </summary>
	public void OnJoinButton()
	{
		if (clanData != null)
		{
			//Disable the button temporarily...
			joinButton.interactable = false;
			joinText.color = new Color(joinText.color.r, joinText.color.g, joinText.color.b, 0.15f);

			GFFOnlineManager.Instance.JoinClan(clanData.teamId, (bool success, string errors) =>
			{
				clanData.joinRequestPending = success && !clanData.isOpen;

				if (success)
				{
					// On success the player's own clan data is fetched again as well.
					UIClan.GetMyClanAndRefresh();
				}

				RefreshContent(clanData);
			});
		}
	}

	/// <summary>
	/// Sharing is attempted only on Android and iOS and only when a NativeShare object exists in
	/// the scene; elsewhere the button does nothing. The message is the localized invite text, with
	/// the "#"-prefixed clan ID on the next line.
	/// </summary>
	public void OnShareButton()
	{
		if (clanData != null)
		{
			string id = string.Format("#{0}", clanData.teamId);
			string siteLink = "Gladiator Heroes";
			string inviteMessage = string.Format("{0}\n{1}", RebornLocalization.Get("JOIN_MY_CLAN"), id);
			string url = string.Empty;
			string image = string.Empty;

			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				NativeShare share = FindObjectOfType<NativeShare>();
				if (share != null)
				{
					share.Share(inviteMessage, image, url, siteLink);
				}
			}
		}
	}

	/// <summary>
	/// Opens the clan window in visitor mode for this clan, except when visits are disabled or the
	/// clan is the player's own.
	/// </summary>
	private void RowButton_OnClickEvent(GameObject _source)
	{
		if (disableClanVisit)
            return;

		bool ownClan = Clan.HasClan && Clan.Current.teamId == clanData.teamId;
		if (ownClan)
			return;

		CityHud.Instance.clanWindow.Open();
		CityHud.Instance.clanWindow.MyClanStateAsVisitorSimple(clanData);
	}

	/// <summary>
	/// Seeds rows with the template so that row 0 reuses it instead of a clone; the Count check
	/// keeps it from being added twice.
	/// </summary>
	private void Setup()
	{
		isSetup = true;

		if (rows.Count == 0 && rowTemplate != null)
		{
			rows.Add(rowTemplate);
		}
	}

	/// <summary>
	/// membersPerRow is the number of UIClanMember cards in the template, inactive ones included.
	/// Example: 7 members at 3 per row need ceil(7/3) = 3 rows; rows 0 and 1 fill columns 0–2, row
	/// 2 fills column 0, and its columns 1 and 2 are hidden.
	/// </summary>
	private void SetupRows(List<ClanMember> members)
	{
		UIClanMember[] singleMemberArray = rowTemplate.GetComponentsInChildren<UIClanMember>(true);
		int membersPerRow = singleMemberArray.Length;

		if (membersPerRow == 0)
		{
			return;
		}

		//Instantiate any new rows required...
		int requiredRows = Mathf.CeilToInt(members.Count * 1.0f / membersPerRow);
		for (int r = rowCount; r < requiredRows; r++)
		{
			GameObject row = Instantiate(rowTemplate, rowTemplate.transform.parent);
			// Each clone takes sibling index r, which orders it by row within the template's
			// parent.
			row.transform.SetSiblingIndex(r);

			rows.Add(row);
		}

		if (requiredRows > rowCount)
		{
			rowCount = requiredRows;
		}

		//Disable rows we don't use...
		for (int r = 0; r < rows.Count; r++)
		{
			// Rows left over from a larger earlier clan are hidden rather than destroyed.
			rows[r].SetActive(r < requiredRows);
		}

		int currentRow = 0;
		int currentColumn = 0;
		singleMemberArray = rows[currentRow].GetComponentsInChildren<UIClanMember>(true);
		isClanMaster = false;
		for (int i = 0; i < members.Count; i++)
		{
			singleMemberArray[currentColumn].gameObject.SetActive(true);
			singleMemberArray[currentColumn].RefreshContent(members[i]);

			//Store whether or not we are clan master...
			if (singleMemberArray[currentColumn].IsPlayer && singleMemberArray[currentColumn].IsClanMaster)
			{
				isClanMaster = true;
			}

			currentColumn++;
			// The row advances only when another member follows, so after the last member
			// currentColumn can equal membersPerRow and the hide loop does nothing; e.g. 6 members
			// at 3 per row end on row 1 with currentColumn 3.
			if (currentColumn >= membersPerRow && i < members.Count - 1)
			{
				currentColumn = 0;
				currentRow++;
				singleMemberArray = rows[currentRow].GetComponentsInChildren<UIClanMember>(true);
			}
		}

		for (int j = currentColumn; j < membersPerRow; j++)
		{
			singleMemberArray[j].gameObject.SetActive(false);
		}
	}
}
