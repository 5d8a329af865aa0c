using System;
using System.Collections;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// GameFSM services used across the game: tutorial and version queries, the background
/// initialisation switches, saving on resource changes, the multiplayer defence upload, Facebook
/// and the device location.
/// </summary>
public partial class GameFSM
{
	#region Services

	public bool IsTutorialActive()
	{
		return Tutorial.Instance != null && Tutorial.Instance.IsSomeTutorialActive();
	}

	public bool IsVersionGreater(string _version1, string _version2)
	{
		return GetComponent<DoNewVersionOperations>().IsVersionGreater(_version1, _version2);
	}

	/// <summary>
	/// Returning from the background does not initialise again during the next seconds.
	/// </summary>
	public void SkipInitializationWhenReturningFromBackground(float _seconds = 60f)
	{
		skipInitializationUntil = Time.unscaledTime + _seconds;
	}

	/// <summary>
	/// Returning from the background does not initialise again until switched back off.
	/// </summary>
	public void ToggleSkipInitializationWhenReturningFromBackground(bool _skip)
	{
		skipInitializationFromBackground = _skip;
	}

	/// <summary>
	/// A resource change is saved.
	/// </summary>
	public void HandleOnResourcesModified(ResourceTypes _resource, int _oldQuantity, int _newQuantity, Transform _source)
	{
		SaveGameManager.Instance.SaveGame();
	}

	/// <summary>
	/// Stores the defence team placed in the snapshot as the player's data for the event (the player
	/// takes part in it), then saves and uploads; the callback gets whether the upload succeeded.
	/// </summary>
	public void SaveAndUploadMultiplayerEventData(MatchSnapshot _matchSnapshot, Action<bool> _onCompleted)
	{
		MultiplayerEventData eventData = MultiplayerEventData.NewFromMatchSnapshot(_matchSnapshot);
		MultiplayerEventData oldEventData = gameData.SearchMultiplayerEvent(eventData.eventId);

		if (oldEventData != null)
		{
			eventData.CopyExtraDataAndStatsFrom(oldEventData);
		}

		DateTime serverTime = TimeManager.Instance.GetServerTime();
		eventData.RefreshDate(serverTime);
		// The team is this season's: an event data of another season is outdated.
		eventData.RefreshSeasonIndex(_matchSnapshot.LoadBaseMatch<MultiplayerEvent>().GetCurrentSeasonConfigIndex(userSaveGame.GetUserInfo(), serverTime));
		gameData.UpdateOrCreateMultiplayerEvent(eventData);
		// The player takes part in the event from now on: its scores are posted on the event's triggers.
		userSaveGame.GetUserInfo().CreateMultiplayerEventIfNeeded(eventData);

		SaveGameManager.SaveGameHandler onUploaded = null;
		onUploaded = (bool _success) =>
		{
			SaveGameManager.Instance.UploadCompleteHandler -= onUploaded;

			if (_onCompleted != null)
			{
				_onCompleted(_success);
			}
		};

		SaveGameManager.Instance.UploadCompleteHandler += onUploaded;
		StartCoroutine(SaveAndUploadWhenSavingIsOn());
	}

	/// <summary>
	/// Saving is off while a tutorial runs: the defence set-up's own one ends on the same tap of the save button, after
	/// its handler, so the save and upload wait until saving is on again.
	/// </summary>
	private IEnumerator SaveAndUploadWhenSavingIsOn()
	{
		yield return new WaitWhile(() => !SaveGameManager.Instance.CanSave());
		SaveGameManager.Instance.SaveGameAndUpload("Multiplayer Event Config");
	}

	public void LoginWithFacebook(Action<bool> _loginFinishedCallback)
	{
		FacebookLogin.Instance.LogIn((ILoginResult _result) =>
		{
			bool logged = FB.IsLoggedIn;
			userSaveGame.autoLoginFacebook = logged;

			if (_loginFinishedCallback != null)
			{
				_loginFinishedCallback(logged);
			}
		});
	}

	/// <summary>
	/// Called once the account is unlinked from Facebook; _autoLogin is kept as the choice for the
	/// next boots.
	/// </summary>
	public void DisconnectFromFacebook(bool _autoLogin)
	{
		userSaveGame.autoLoginFacebook = _autoLogin;
	}

	/// <summary>
	/// Reads the device location; without location services the callback gets false.
	/// </summary>
	public void GetPlayerPosition(Action<bool, Vector2> _onCompleted)
	{
		StartCoroutine(GetPlayerPositionCoroutine(_onCompleted));
	}

	private IEnumerator GetPlayerPositionCoroutine(Action<bool, Vector2> _onCompleted)
	{
		if (!Input.location.isEnabledByUser)
		{
			_onCompleted(false, Vector2.zero);
			yield break;
		}

		Input.location.Start();

		while (Input.location.status == LocationServiceStatus.Initializing)
		{
			yield return null;
		}

		if (Input.location.status != LocationServiceStatus.Running)
		{
			_onCompleted(false, Vector2.zero);
			yield break;
		}

		Vector2 position = new Vector2(Input.location.lastData.latitude, Input.location.lastData.longitude);
		Input.location.Stop();
		_onCompleted(true, position);
	}

	/// <summary>
	/// Great-circle distance between two (latitude, longitude) points in degrees, compared with a
	/// radius in metres.
	/// </summary>
	public bool CheckIfPositionInsideARadius(Vector2 _center, Vector2 _position, int _radius)
	{
		const double EARTH_RADIUS = 6371000.0;
		double lat1 = _center.x * Math.PI / 180.0;
		double lat2 = _position.x * Math.PI / 180.0;
		double deltaLat = lat2 - lat1;
		double deltaLon = (_position.y - _center.y) * Math.PI / 180.0;

		double a = Math.Sin(deltaLat / 2) * Math.Sin(deltaLat / 2) +
			Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(deltaLon / 2) * Math.Sin(deltaLon / 2);
		double distance = EARTH_RADIUS * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));

		return distance <= _radius;
	}

	#endregion
}
