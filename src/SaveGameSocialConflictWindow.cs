/*
 * Compares the local save with online social-account data in a yes/no window, filling the same
 * date, device and level fields as the plain conflict window. Here the confirmation guards the yes
 * answer instead: yes reaches the base handler only after the second window is accepted, while no
 * passes false straight through.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class SaveGameSocialConflictWindow : YesNoWindow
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
        Open(_callback, "ONLINE_SOCIAL_DATA_TITLE", "ONLINE_SOCIAL_DATA_BODY");

        var lastSaveTimeUTC = GameFSM.userSaveGame.user.GetLastTimeWriteLocalUtc();
        // A stored write time equal to this converted minimum counts as never saved, and the
        // server time is displayed in its place.
        var isDefaultTime = DateTime.MinValue.ToUniversalTime();

        var localLastSaved = lastSaveTimeUTC == isDefaultTime ? TimeManager.Instance.GetServerTime().ToLocalTime() : GameFSM.userSaveGame.user.GetLastTimeWriteLocalUtc().ToLocalTime();

        localDate.text = localLastSaved.ToString(CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern);
        onlineDate.text = _onlineUserInfo.GetLastTimeWriteLocalUtc().ToLocalTime().ToString(CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern);

        var localDeviceName = GameFSM.userSaveGame.user.GetDeviceName();

        localDevice.text = localDeviceName;
        onlineDevice.text = _onlineUserInfo.GetDeviceName();

        localCityLevel.text = (GameFSM.userSaveGame.GetUserInfo().GetLevel(false) + 1).ToString();
        // Level labels show one more than GetLevel returns.
        onlineCityLevel.text = (_onlineUserInfo.GetLevel(false) + 1).ToString();
    }

    protected override void BuyCallbackWrapper(bool _yes)
    {
        if (_yes)
        {
            overwriteOnlineWithLocalConfirmation.Open((_ok) => { if (_ok) base.BuyCallbackWrapper(true); }, "CONTINUE_WITH_SOCIAL_TITLE", "CONTINUE_WITH_SOCIAL_MSG");
            return;
        }
        base.BuyCallbackWrapper(false);
    }
}
