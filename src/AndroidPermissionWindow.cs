/*
 * Modal window that shows a localized title and message, with a button that opens this app's
 * Android application-details settings screen. Open subscribes the button, shows the window above
 * its siblings and stores a callback. Close invokes that callback once and then clears it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AndroidPermissionWindow : GFFWindow
{
	public Text titleLabel;
	public Text msgLabel;
	public RebornButton goToSettingsButton;

    private Action closedCallback;

	override protected void Awake ()
	{
		base.Awake();
		// Turns off closing on background click, so the window closes only through its own
		// controls.
		closeIfBackgroundIsClicked = false;
	}

    public void Open(string _localizedTitle, string _localizedBody, Action _whenClosed)
	{
		goToSettingsButton.OnClickEvent += OnClickGoToSettings;
		base.Open();
		transform.SetAsLastSibling();
		titleLabel.text = _localizedTitle;
		titleLabel.ArabicFix();
		msgLabel.text = _localizedBody;
		msgLabel.ArabicFix();
        closedCallback = _whenClosed;
	}

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        if(closedCallback != null )
        {
            closedCallback();
        }
        closedCallback = null;
    }

	private void OnClickGoToSettings(GameObject _source)
	{
		// Builds an Intent for the settings screen of this package, using a package URI made from
		// the current activity's package name, and starts it from the current Unity activity; each
		// using block disposes its Java proxy.
		using( var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer") )
		using( var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity") )
		{
			var packageName = currentActivity.Call<string>("getPackageName"); 
			using( var uriClass = new AndroidJavaClass("android.net.Uri") )
			using( var uriObject = uriClass.CallStatic<AndroidJavaObject>("fromParts", "package", packageName, null) )
			using( var intentObject = new AndroidJavaObject("android.content.Intent", "android.settings.APPLICATION_DETAILS_SETTINGS", uriObject) )
			{ 
				intentObject.Call<AndroidJavaObject>(("addCategory"), "android.intent.category.DEFAULT"); 

				intentObject.Call<AndroidJavaObject>("setFlags", 0x10000000); 
				currentActivity.Call("startActivity", intentObject);
			}
		}
	}
}
