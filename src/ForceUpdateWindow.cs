using UnityEngine;

public class ForceUpdateWindow : GFFWindow
{
	public RebornButton updateBtn;

    public string iosUrl;

    public string androidUrl;

    public string cafeBazaarUrl;

    public override void Open()
    {
        base.Open();
        closeIfBackgroundIsClicked = false;
        updateBtn.OnClickEvent += OnUpdateButtonHandle;
    }
	
	public void OnUpdateButtonHandle(GameObject _target)
    {
        #if UNITY_ANDROID
        Application.OpenURL(androidUrl);
        #elif UNITY_IOS
        Application.OpenURL(iosUrl);
        #endif
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        updateBtn.OnClickEvent -= OnUpdateButtonHandle;
    }
	
}
