/*
 * Shows the number of unread support messages on a badge. Outside the editor, enabling the
 * component caches the HelpShiftManager and waits for GameFSM.OnOnlineInitialized. Initialize then
 * shows the current count, starts a ten-second polling loop and listens to OnConversationAnswered;
 * OnDisable removes both subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HelpShiftNotificationBadge : MonoBehaviour
{
	public Text          badgeText;
	public AudioClip     sound;
	
	private HelpShiftManager helpShiftManager;

	private void OnEnable( )
	{
		if ( !Application.isEditor )
		{
			if( helpShiftManager == null )
            	helpShiftManager = GameFSM.Instance.HelpShiftProperty;

            GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;
		}
	}

	private void OnDisable()
	{
		if (GameFSM.Instance != null)
		{
			GameFSM.Instance.HelpShiftProperty.OnConversationAnswered -= OnMessageAnswered;
		}
		
		GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
	}

	private void GameFSM_OnOnlineInitialized()
	{
		Initialize( );
	}

	public void UpdateBadge(string _unreadMessages)
	{
		// Unity reports a destroyed component as null, so a late call from the manager's event
		// after destruction returns here.
		if (this == null)
		{
			return;
		}

		if(badgeText == null)
		{
			return;
		}

		badgeText.text = _unreadMessages;
		badgeText.ArabicFix();
		
		// A count of "0" hides the badge's parent and any other count shows it. The sound and
		// punch-scale play only when the badge was hidden: "3" after "0" animates, but "5" after
		// "3" only changes the text.
		if(_unreadMessages == "0")
		{
			badgeText.transform.parent.gameObject.SetActive( false );
		}
		else
		{
			if(!badgeText.transform.parent.gameObject.activeInHierarchy)
			{
				if(SoundManager.Instance != null)
				{
					SoundManager.Instance.Play2DSound(sound, SoundManager.SoundMangerAudiomixers.Effects_voice);
				}

				badgeText.transform.parent.localScale = Vector3.one;
				badgeText.transform.parent.DOPunchScale( Vector3.one * 1.3f, 1f, 10, 1);
			}
			
			badgeText.transform.parent.gameObject.SetActive( true );
		}
	}

	private void OnMessageAnswered(string _message)
	{
		UpdateBadge(_message);
	}

	private void Initialize()
	{
		UpdateBadge( helpShiftManager.GetNotificationCount( false ) );
		StartCoroutine( TimedCheck( ) );
		
		helpShiftManager.OnConversationAnswered += OnMessageAnswered;
	}

	private IEnumerator TimedCheck( )
	{
		helpShiftManager.GetNotificationCount( true );
		
		yield return new WaitForSeconds( 10 );
		// Each pass requests the count asynchronously, then starts a fresh copy of itself, so the
		// request repeats every ten seconds.
		StartCoroutine( TimedCheck( ) );
	}
}
