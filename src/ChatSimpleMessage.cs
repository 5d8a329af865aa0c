/*
 * Fills one chat row from a ClanMessage. It hides the name for system messages, toggles the
 * background, applies the Arabic text fix and sets the row height from the wrapped line count. It
 * also shows how long ago the message was sent. That elapsed time is worked out in Initialize and
 * again each time the row is enabled, so a reused row shows a current value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChatSimpleMessage : MonoBehaviour
{

	public GameObject nameGameObject;
	public GameObject bg;
	public Text playerName;
	public Text message;
	public Text timer;

    DateTime receivedTime;

    //In pixels
    public int estimatedHeight = 178;

    public const string MESSAGE_AGO_KEY = "MESSAGE_TIME_AGO";

    public void Initialize(ClanMessage _message, bool _isPar)
	{
        receivedTime = _message.Time;
		if (_message.Type == ClanMessage.MessageType.System) 
		{
			nameGameObject.SetActive (false);
		} else 
		{
			nameGameObject.SetActive (true);
		}
		
		if (_isPar) {
			bg.SetActive(false);
		} else {
			bg.SetActive(true);
		}

		playerName.text = _message.PlayerName;
		RebornLocalizationExt.ArabicFix (playerName);

		message.text = _message.Message;
		RebornLocalizationExt.ArabicFix (message);

        // Giving an unbounded height at the label's current width lets the generator report how
        // many lines the message wraps into; the raw message text is measured, not the fixed label
        // text.
        Vector2 extents = new Vector2(message.rectTransform.rect.width, float.MaxValue);
        TextGenerator generator = new TextGenerator();
        generator.Populate(_message.Message, message.GetGenerationSettings(extents));

        // A 3-line message gives 143 + 45 × 3 = 278 pixels, or 210 once the 68 for the hidden name
        // row is removed.
        estimatedHeight = 143 + 45 * generator.lineCount;

        if( nameGameObject.activeSelf == false )
        {
            estimatedHeight -= 68;
        }

        GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, estimatedHeight);

        SetTimer();
    }

    void SetTimer()
    {   
		timer.text = RebornLocalization.Get(MESSAGE_AGO_KEY, new string[] { GetMessageSendTimer() });
        RebornLocalizationExt.ArabicFix(timer);
	}

    public void OnEnable()
    {
        SetTimer();
    }

    public string GetMessageSendTimer()
    {
        float difference = 0;
        if ( TimeManager.Instance != null )
        {
            // Without a TimeManager the difference stays 0 seconds.
            difference = (float)(TimeManager.Instance.GetServerTime() - receivedTime).TotalSeconds;
        }
        
        return Reborn.TaskManaging.Task<TaskTypes>.GetFormatedDate(difference);
    }
}
