/*
 * Appends development combat log lines, each prefixed with the replay manager's current tick, to a
 * per-session text file under the persistent data path, and can delete that file.
 */
using System;
using System.IO;
using UnityEngine;

public class CombatLogger : MonoBehaviour
{
	public static ReplayManager replayManager;

	public bool recordFile;

	public bool logInConsoleToo;

	private string fileName;

	private static CombatLogger instance;

	public static CombatLogger Instance
	{
		get
		{
			return instance;
		}
	}

	private void Awake()
	{
		instance = this;
		replayManager = UnityEngine.Object.FindObjectOfType<ReplayManager>();
		string text = string.Empty;
		text = $"{Application.persistentDataPath}/Combat Logs For Development/";
		// The name carries the start time to the minute, so sessions started in the same minute
		// append to one file.
		fileName = $"{text}{"Replay Log_"}{DateTime.Now.ToString("dd_MM_yyyy_HH_mm")}{"_log.txt"}";
		DirectoryInfo directoryInfo = new DirectoryInfo(text);
		if (!directoryInfo.Exists)
		{
			directoryInfo.Create();
		}
		// Outside the developer menu and debug builds both flags are forced off, although the
		// directory has already been created.
		if (!DeveloperMenu.DeveloperMenuEnabled && !Debug.isDebugBuild)
		{
			recordFile = false;
			logInConsoleToo = false;
		}
	}

	private void OnDestroy()
	{
		instance = null;
	}

	public void Log(string text)
	{
		if (!string.IsNullOrEmpty(text) && recordFile)
		{
			using (StreamWriter streamWriter = new StreamWriter(fileName, true))
			{
				string value = "[Tick: " + replayManager.GetCurrentTick() + "]" + text;
				streamWriter.WriteLine(value);
			}
		}
	}

	public void ClearLog()
	{
		if (recordFile)
		{
			File.Delete(fileName);
		}
	}
}
