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
        updateBtn.OnClickEvent -= OnUpdateButtonHandle;
        #if UNITY_ANDROID
        Application.OpenURL(androidUrl);
        #endif

        updateBtn.OnClickEvent -= OnUpdateButtonHandle;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        updateBtn.OnClickEvent -= OnUpdateButtonHandle;
    }
	
}
