/*
 * Loads another player's city and moves the game into it. VisitCity works through the single
 * registered instance and stops any visit coroutine already running. VisitCoroutine downloads the
 * player's user info, then the GameData stored under its upload id, checking each callback once
 * per frame. On success it closes all windows, resets the task manager and enters the city scene.
 * LeaveCity returns to the player's own city while a visit is active.
 */
using System.Collections;
using UnityEngine;

public class VisitCityManager : MonoBehaviour
{
	public bool viewFighters = false;
	public bool viewStorehouse = false;
	public bool viewArmory = false;

	public static VisitCityManager instance;
	/// <summary>
	/// Static, so IsVisiting reads one shared flag. It is set as soon as a visit starts, before any
	/// download finishes.
	/// </summary>
	private static bool isVisiting = false;
	private IEnumerator coroutine;

	public bool IsVisiting
	{
		get
		{
			return isVisiting;
		}
	}

	void Awake()
	{
		// Only the first instance registers, but OnDestroy on any instance clears the reference.
		if (instance == null)
		{
			instance = this;
		}
	}

	void OnDestroy()
	{
		instance = null;
	}

	public void VisitMyCityAsSpectator()
	{
		// Visits the player's own city by their own user id.
		VisitCity(GameFSM.userSaveGame.GetUserInfo().GetUserId(), "Development");
	}

	public void VisitCity(string playerId, string _actionDetail)
	{
		if (instance != null)
		{
			if (instance.coroutine != null)
			{
				instance.StopCoroutine(instance.coroutine);
			}

			instance.coroutine = instance.VisitCoroutine(playerId, _actionDetail);
			instance.StartCoroutine(instance.coroutine);
		}
	}

	public void LeaveCity()
	{
		if (instance != null)
		{
			if (instance.coroutine != null)
			{
				instance.StopCoroutine(instance.coroutine);
			}
		}

		// A visit stopped before the scene switch still has isVisiting set, so leaving then also
		// triggers the return to the city scene.
		if (isVisiting)
		{
			Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.ResetTaskManager();
			GameFSM.Instance.GoToCityScene(null);
			isVisiting = false;
		}
	}

	private IEnumerator VisitCoroutine(string playerId, string _actionDetail)
	{
		bool waiting = true;

		string uploadId = null; // to find them in the cloud
		UserInfo userInfo = null;
		GameData gameData = null; // includes city and player data

		isVisiting = true;

		// find the player account info
		GFFOnlineManager.Instance.DownloadUserInfo(
			delegate (UserInfo _userInfo, bool success)
			{
				waiting = false;

				if (success)
				{
					userInfo = _userInfo;
					uploadId = userInfo.gameDataUploadId;
				}
			}, playerId);

		// Yields each frame until the callback clears waiting.
		while (waiting)
		{
			yield return new WaitForEndOfFrame();
		}

		// Covers both a failed download and a user whose info has no upload id.
		if (string.IsNullOrEmpty(uploadId))
		{
			ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("ERROR_PROBLEM_LOADING_DATA"), true);
			isVisiting = false;
			yield break;
		}

		// download the player's city data
		waiting = true;

		SaveGameManager.Instance.Download<GameData>(uploadId, typeof(GameData).ToString(),
			delegate (GameData data, bool hasErrors)
			{
				waiting = false;

				if (!hasErrors)
				{
					gameData = data;
				}
			});

		while (waiting)
		{
			yield return new WaitForEndOfFrame();
		}

		// A failed city download ends without an error message, unlike the user info step, and
		// clears isVisiting.
		if (gameData == null)
		{
			isVisiting = false;
			yield break;
		}

		GFFWindow.CloseAll();
		Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.ResetTaskManager();

		EventTracker.Instance.VisitOtherCityEvent(_actionDetail);
		// isVisiting stays true after the scene switch; LeaveCity clears it.
		GameFSM.Instance.GoToCityScene(gameData, userInfo);

		yield return null;
	}
}
