/*
 * Developer panel that shows one multiplayer event's stored data: its upload state and up to three
 * fighter IDs. Awake wires three buttons to open the event's config, force the data to outdated,
 * or delete the stored event. These buttons act on whatever Initialize stored last, so Initialize
 * has to run before any click.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerEventDataDeveloperInfo : MonoBehaviour
{
	public InputField uploadId;
	public InputField fighter1Id;
	public InputField fighter2Id;
	public InputField fighter3Id;
	public Button createMultiplayerEventDataButton;
	public Button outdateEventButton;
	public Button deleteDefensiveConfig;

	private MultiplayerEvent multiplayerEvent;

	private MultiplayerEventData multiplayerEventData;

	private void Awake()
	{
		createMultiplayerEventDataButton.onClick.AddListener(delegate
		{
			GameFSM.Instance.GoToMultiplayerEventConfig(multiplayerEvent);
		});
		outdateEventButton.onClick.AddListener(delegate
		{
			multiplayerEventData.ForceOutdate();
		});
		deleteDefensiveConfig.onClick.AddListener(delegate
		{
			GameFSM.gameData.DeleteMultiplayerEvent(multiplayerEventData.eventId);
		});
	}

	public void Initialize(MultiplayerEventData _eventData, MultiplayerEvent _event)
	{
		// All four fields are cleared first, so a reused panel doesn't keep old text in slots that
		// have no fighter.
		uploadId.text = (fighter1Id.text = (fighter2Id.text = (fighter3Id.text = string.Empty)));
		multiplayerEventData = _eventData;
		multiplayerEvent = _event;
		if (_eventData == null)
		{
			uploadId.text = "NO MULTIPLAYER EVENT DATA CONFIGURED YET";
			return;
		}
		if (_eventData.IsOutdated(GameFSM.userSaveGame.GetUserInfo(), _event))
		{
			uploadId.text = "OUTDATED, PLACE FIGHTERS AGAIN";
		}
		else
		{
			uploadId.text = _eventData.uploadedDate.ToString();
		}
		// Only the first three fighter configs are shown; with fewer configs, the later fields
		// stay empty.
		if (_eventData.fightersConfig.Count > 0)
		{
			fighter1Id.text = _eventData.fightersConfig[0].fighterId;
		}
		if (_eventData.fightersConfig.Count > 1)
		{
			fighter2Id.text = _eventData.fightersConfig[1].fighterId;
		}
		if (_eventData.fightersConfig.Count > 2)
		{
			fighter3Id.text = _eventData.fightersConfig[2].fighterId;
		}
	}
}
