/*
 * Connects the Helpshift support SDK to the game. Inititialize fetches the SDK outside the editor,
 * installs it once and routes Firebase Messaging token and message events to it. When the save
 * game has a user id, it then sets that identifier and sends player metadata. SetMetaDataToUser is
 * the only place IsSetup becomes true, so the show and push methods retry initialisation until
 * metadata has been sent. Unread counts reach listeners through OnConversationAnswered.
 */
using System;
using System.Collections.Generic;
using Helpshift;
using DG.Tweening;
using UnityEngine;
using Firebase.Messaging;
using UnityEngine.UI;

public class HelpShiftManager : MonoBehaviour
{
    public delegate void ConversationHandler(string _number);
    public event ConversationHandler OnConversationAnswered;

    private HelpshiftSdk helpShift;
    public string googleGcmSenderId;
	
    private bool isSetup;
    public bool IsSetup { get { return isSetup; } }

    private bool isInstalled;

    // Use this for initialization
    public void Inititialize()
    {
        // In the editor no SDK instance is fetched, so helpShift stays null and the install block
        // below is skipped.
        if (!Application.isEditor)
            helpShift = HelpshiftSdk.getInstance();

        // isInstalled limits the install and the Firebase event subscriptions to one run. This
        // matters because every public method calls Inititialize again until IsSetup becomes true.
        if (!isInstalled && helpShift != null)
        {
            helpShift.install( );

            FirebaseMessaging.MessageReceived += OnMessageReceived;
            FirebaseMessaging.TokenReceived += OnTokenReceived;
            isInstalled = true;
        }

        if (!Application.isEditor)
        {
	        var userId = GameFSM.userSaveGame.GetUserInfo().GetUserId();
	        if (!String.IsNullOrEmpty(userId) && !Application.isEditor)
	        {
		        helpShift.setUserIdentifier(userId);
		        SetMetaDataToUser();
	        }
        }
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        helpShift.registerDeviceToken(token.Token);
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        var data = e.Message.Data;

        // Only pushes tagged with origin helpshift are passed on. Their string data is copied into
        // a Dictionary<string, object> because handlePushNotification takes that type.
        if (data.ContainsKey("origin") && 
            data["origin"].Equals("helpshift"))
        {
            var conversationData = new Dictionary<string, object>();

            foreach (string key in data.Keys)
            {
                conversationData.Add(key, data[key]);
            }

            helpShift.handlePushNotification(conversationData);
        }
    }

    public void helpshiftSessionBegan(string _content)
    {
    }

    public void helpshiftSessionEnded(string _content)
    {
    }

    public void newConversationStarted(string _content)
    {
    }

    public void didReceiveNotificationCount(string _content)
    {
	    if(OnConversationAnswered != null)
	    {
		    OnConversationAnswered(_content);
	    }
    }

	public void updateMetaData()
	{

	}

    #region Helpshift functions
    public void ShowConversation()
    {
        if (!IsSetup)
            Inititialize();

	    if (helpShift != null)
	    {
		    helpShift.showConversation();
	    }
    }

    public void ShowFAQ()
    {
        if (!IsSetup)
            Inititialize();

        
        helpShift.showFAQs();
    }

    public void ShowSingleFAQ(string _id)
    {
        if (!IsSetup)
            Inititialize();
        
        helpShift.showSingleFAQ(_id);
    }
    
    public void ShowFAQSection(string _id)
    {
        if (!IsSetup)
            Inititialize();
        
        helpShift.showFAQSection(_id);
    }
    


    public void RegisterForPush( string _token )
    {
        if (!IsSetup)
            Inititialize();

        helpShift.registerDeviceToken(_token);
    }

    public string GetNotificationCount(bool _async)
    {
        if (!IsSetup)
            Inititialize();

        // The returned value is always "0"; the requested count is not read here. Listeners
        // receive counts only through didReceiveNotificationCount raising OnConversationAnswered.
        string numUnreadmessages = "0";
        if (helpShift != null)
        {
            helpShift.requestUnreadMessagesCount(_async);
        }

        return numUnreadmessages;
    }
    
    
    public void SetMetaDataToUser()
    {
        var metadata = new Dictionary<string, object>();

        // System generated user identifier
        metadata.Add( "UserId", GameFSM.userSaveGame.GetUserInfo().GetUserId() );

        // User name
        metadata.Add( "CityName", GameFSM.userSaveGame.user.customUsername );
        metadata.Add( "CityLevel", GameFSM.userSaveGame.user.GetLevel().ToString() );
        metadata.Add( "Fame", GameFSM.userSaveGame.user.GetFame().ToString() );

        // Gladiators info
        var gladiators = GameFSM.gameData.fighters;
        metadata.Add( "Gladiators Quantity", gladiators.Count.ToString() );

        // Keys run "Gladiator 0 Name", "Gladiator 1 Name" and so on, one per fighter.
        for( int i=0 ; i<gladiators.Count ; i++ )
        {
            metadata.Add(string.Format( "Gladiator {0} Name", i ), gladiators[i].name);
        }

        metadata.Add( "Device Name", GameFSM.userSaveGame.user.GetDeviceName() );

        // Purchases
        var purchases = GameFSM.gameData.purchases;

        // Purchase keys go straight into the same dictionary, so they must differ from the fixed
        // keys used here; Dictionary.Add throws on a duplicate key.
        foreach( var key in purchases.Keys)
        {
            metadata.Add( key, purchases[key].ToString() );
        }

        // Tags - Paying Users
        if( GameFSM.gameData.IsAPayingUser() )
        {
            metadata.Add("hs-tags", new string[] {"payinguser"});
        }

        if ( Clan.HasClan )
        {
            metadata.Add( "ClanID", Clan.Current.teamId );
            metadata.Add( "ClanName", Clan.Current.teamName );
        }
        else
        {
            metadata.Add( "ClanID", "None" );
            metadata.Add( "ClanName", "None" );
        }

        metadata.Add("GameVersion", GameFSM.Instance.gameVersion);

        helpShift.updateMetaData( metadata );

        // Set only after the metadata has been sent, so until a user id exists Inititialize runs
        // again on each call.
        isSetup = true;
    }
    #endregion
}
