/*
 * Clan popup that shows either the in-clan or the no-clan view, depending on whether the payload
 * Clan is null, and switches the matching toggle on while firing its handlers. Open refreshes from
 * Clan.Current, and the static skipNextRefresh flag lets another screen suppress one in-clan
 * toggle switch.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIClanPopup : MonoBehaviour, IRefreshContent
{
	[SerializeField] private GameObject inClanRoot;
	[SerializeField] private GameObject noClanRoot;
	[SerializeField] private Toggle inClanToggle;
	[SerializeField] private Toggle noClanToggle;
	[SerializeField] private Transform panelRoot;

	private bool hasClan;
    public static bool skipNextRefresh = false;

	public void RefreshContent(object payload)
	{
		Clan c = (Clan)payload;
		hasClan = c != null;
		inClanRoot.SetActive(hasClan);
		noClanRoot.SetActive(!hasClan);
        
        if (hasClan)
        {
            //When coming from the edit mode, avoid refreshing because it might show the wrong content then
            if(!skipNextRefresh)
            {
                inClanToggle.isOn = true;
                // Invoke fires the handlers even when the toggle was already on; setting isOn
                // alone would not.
                inClanToggle.onValueChanged.Invoke(true);
            }
            else
            {
                // The flag is consumed here, so only one refresh is skipped.
                skipNextRefresh = false;
            }
        }
        else
        {
            noClanToggle.isOn = true;
            noClanToggle.onValueChanged.Invoke(true);
        }
    }

	public void Open()
	{
		gameObject.SetActive(true);
		RefreshContent(Clan.Current);

	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	public void CloseAllPanels(bool state)
    {
        if (state)
        {
			int childCount = panelRoot.childCount;
			for (int i = 0; i < childCount; i++)
			{
				panelRoot.GetChild(i).gameObject.SetActive(false);
			}
		}
    }
}
