/*
 * Shows the local save and the online save side by side in a yes/no window: last write time,
 * device name, and level shown one higher than stored. A yes answer goes straight to the base
 * handler. A no answer first opens a second confirmation and passes false on only if that one is
 * accepted, so dismissing the confirmation leaves the choice unanswered.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class SaveGameConflictWindow : YesNoWindow
{
    public Text localDate;
    public Text onlineDate;

    public Text localDevice;
    public Text onlineDevice;

    public Text localCityLevel;
    public Text onlineCityLevel;

    public YesNoWindow overwriteOnlineWithLocalConfirmation;


    public void Open(Action<bool> _callback, UserInfo _onlineUserInfo)
    {
        Open(_callback, "ONLINE_NEWER_CLOUD_DATA_TITLE", "ONLINE_NEWER_CLOUD_DATA_BODY");

        // A save that has never been written has no write time to show, so the current server time
        // is displayed instead.
        var localLastSaved = GameFSM.userSaveGame.user.GetHasEverBeenSaved()
            ? GameFSM.userSaveGame.user.GetLastTimeWriteLocalUtc().ToLocalTime()
            : TimeManager.Instance.GetServerTime().ToLocalTime();

        localDate.text = localLastSaved.ToString(CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern);
        onlineDate.text = _onlineUserInfo.GetLastTimeWriteLocalUtc().ToLocalTime().ToString(CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern);

        var localDeviceName = GameFSM.userSaveGame.user.GetDeviceName();

        localDevice.text = localDeviceName;
        onlineDevice.text = _onlineUserInfo.GetDeviceName();

        // GetLevel is shown plus one, so a stored 0 reads as 1.
        localCityLevel.text = (GameFSM.userSaveGame.GetUserInfo().GetLevel(false) + 1).ToString();
        onlineCityLevel.text = (_onlineUserInfo.GetLevel(false) + 1).ToString();
    }

    protected override void BuyCallbackWrapper(bool _yes)
    {
        if (_yes)
        {
            base.BuyCallbackWrapper(true);
            return;
        }

        overwriteOnlineWithLocalConfirmation.Open((_ok) => { if (_ok) base.BuyCallbackWrapper(false); }, "OVERWRITE_ONLINE_WITH_LOCAL_TITLE", "OVERWRITE_ONLINE_WITH_LOCAL_MSG");
    }
}
