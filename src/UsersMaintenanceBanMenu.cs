/*
 * Admin panel that bans, unbans or looks up ban info for player ids. Awake fills the type and
 * reason dropdowns with the names of the BanType and BanReason enum values and wires the buttons.
 * Ending an edit in the id field stores its text in playerIDs, which every action reads. Ban and
 * unban split that text into one id per line and make one online-manager call per id; whitelisted
 * ids are dropped only when banning. The ban-info lookup first connects as admin, queries with the
 * whole text, copies the result into the dropdowns and minutes field, and then disconnects. Each
 * dropdown index is also an index into its matching string list, so the two must stay in the same
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UsersMaintenanceBanMenu : MonoBehaviour
{
    #region Public fields

    public InputField playerIDField;
    public InputField banMinutes;
    public Dropdown banType;
    public Dropdown banReason;
    
    public Button banButton;
    public Button unbanButton;
    public Button getBanInfoButton;
    
    #endregion
    
    #region Private fields

    // To contain the string values in Dropdowns List.
    private List<string> banTypesStringList  = new List<string>();
    private List<string> banReasonsStringList  = new List<string>();
    /// <summary>
    /// Updated only when editing ends, not on each keystroke, so a value that is typed but not yet
    /// committed is not used.
    /// </summary>
    private string playerIDs = default;

    // Whitelist of user ids that can't be banned.
    private string[] whiteList = new string[] { "5908ed0eb0c5a504ccdebb75","583e90b190cc5204b0648b1a","584128b11ee5b604b0bf2384","592ea56e4632ff04e5f9afd4","5916d59f6927b104c19b280d","592c5c8a28c33b04e7a0924c","59156125016e7804b970f906","596bf59ab0c5a504e29e31aa","594280c7b0d66804e848cb13","593c5dc8b0d66804e83dc746","596ac6e830393c04e374b097","590ff6a2a9285804d2aa6173","595a1aa29d3c4904e42d33b4","59a4446930393c052bf77777","59612e7130393c04e36d47cc","59149216b0c5a504ca197908","590cbbf3b0d66804da7982ce","591094e428c33b04b8d9a3ba","583ac1fc4ea2b004c6ae96dd","591119c938c73d04c0fc1323","596d1cd6b0c5a504e20cda01","5914910e6927b104c124a7a9","593d8442b0c5a504eccdc166","5972ece1c1fb2604e537e558","597aea2330393c04e73f5570","591b481c28c33b04e073e676","59bab0b030393c052b9b7dc0","592ea56e4632ff04e5f9afd4" };
    
    #endregion
    
    #region Unity methods

    private void Awake()
    {
        banType.ClearOptions();
        // GetValues orders values by their underlying number, so dropdown option i is
        // banTypesStringList[i]; the enum name serves both as display text and as the string sent
        // in a ban.
        List<BanType> asd = ((BanType[]) Enum.GetValues(typeof(BanType))).Cast<BanType>().ToList();
        foreach (var item in asd)
        {
            banTypesStringList.Add(item.ToString());
        }
        banType.AddOptions(banTypesStringList);

        
        
        banReason.ClearOptions();
        // Built the same way as the type list, so banReason.value indexes banReasonsStringList.
        List<BanReason> qwe = ((BanReason[]) Enum.GetValues(typeof(BanReason))).Cast<BanReason>().ToList();
        foreach (var item in qwe)
        {
            banReasonsStringList.Add(item.ToString());
        }
        banReason.AddOptions(banReasonsStringList);
        
        
        
        
        banButton.onClick.AddListener(()=>BanButtonListener());
        unbanButton.onClick.AddListener(()=>UnbanButtonListener());
        getBanInfoButton.onClick.AddListener(() => GetBanInfoButtonListener());
        // The committed field text becomes the id source for all three buttons.
        playerIDField.onEndEdit.AddListener((arg0) => UpdateInputUserIDs(arg0));
    }
    
    #endregion

    #region UI button listener methods
    
    /// <summary>
    /// Turns online mode on, initialises the manager, then authenticates with the manager's stored
    /// identifier and password. _completed runs only if both initialisation and authentication
    /// succeed; otherwise nothing is reported to the caller.
    /// </summary>
    protected void ConnectAsAdmin(Action _completed)
    {
        GFFOnlineManager.Instance.OnlineActivated = true;
        GFFOnlineManager.Instance.Init(delegate(bool _success)
        {
            if (_success)
            {
                GFFOnlineManager.Instance.AuthenticateAsAdmin(GFFOnlineManager.Instance.UniqueIdentifier,
                    GFFOnlineManager.Instance.UniquePwd,
                    delegate(GameSparks.Api.Responses.ServerTimedAuthenticationResponse _authDeviceResponse)
                    {
                        if (!_authDeviceResponse.HasErrors && _completed != null)
                        {
                            _completed();
                        }
                    });
            }
        });
    }

    public void BanButtonListener()
    {
        // An id and a numeric minutes value are both required; for example "", "abc" or an empty
        // id returns without doing anything.
        if (string.IsNullOrEmpty(playerIDs) || string.IsNullOrEmpty(banMinutes.text) || !double.TryParse(banMinutes.text, out _))
        {
            return;
        }
        DoBanOperations(true);
    }

    public void UnbanButtonListener()
    {
        if (string.IsNullOrEmpty(playerIDs))
        {
            return;
        }
        DoBanOperations(false);
    }

    private void DoBanOperations(bool _ban)
    {
        // Array will be from multi-line input field.
        string[] playerIdArray = playerIDs.Split(new char[] { '\n' });
        // Converting to list for easy modification.
        List<string> playerIdList = playerIdArray.ToList();

        // Cleaning the whitelist id's from the batch.
        if (_ban)
            CleanPlayerUsingWhiteList(ref playerIdList);
        
        
        // Each split line, including an empty one left by a trailing newline, is sent exactly as
        // written with no trimming.
        foreach (string id in playerIdList)
        {
            if (_ban)
            {
                // Reason and type are sent as enum names taken from the dropdown indexes, and
                // minutes are rounded up: "2.1" becomes 3. The response is ignored.
                GFFOnlineManager.Instance.BanUser(id, 
                    // arg1 is the reason Id.
                    banReasonsStringList[banReason.value], 
                    // arg2 is the ban type.
                    banTypesStringList[banType.value],
                    (int)Math.Ceiling(double.Parse(banMinutes.text)), 
                    delegate(GameSparks.Api.Responses.LogEventResponse _response)
                    {
                    });
            }
            else
            {
                // No whitelist filtering applies here, so whitelisted ids can be unbanned.
                GFFOnlineManager.Instance.UnbanUser(id, 
                    delegate(GameSparks.Api.Responses.LogEventResponse _response)
                    {
                    });
            }
        }
    }

    /// <summary>
    /// List.Remove deletes only the first match, so an id entered twice in a batch keeps one copy
    /// and is still banned.
    /// </summary>
    private void CleanPlayerUsingWhiteList(ref List<string> _idList)
    {
        // Cleaning whitelisted id's which are useful for test purposes.
        foreach (string forbiddenId in whiteList)
        {
            if (_idList.Contains(forbiddenId))
            {
                _idList.Remove(forbiddenId);
            }
        }
    }
    
    public void GetBanInfoButtonListener()
    {
        if (string.IsNullOrEmpty(playerIDs))
        {
            return;
        }
        
        // The lookup sends the whole playerIDs text without splitting it.
        ConnectAsAdmin(() =>
        {
            GFFOnlineManager.Instance.GetUserBanInfo(playerIDs, 
                delegate(BanInfo _banInfo)
                {
                    if (_banInfo != null)
                    {
                        // Finds the option by enum name; if the name is not found, the dropdown
                        // keeps its current value.
                        int idx = banReasonsStringList.FindIndex(x => x.Equals(_banInfo.banReason.ToString()));
                        if (idx != -1)
                        {
                            banReason.value = idx;
                        }

                        int idx2 = banTypesStringList.FindIndex(x => x.Equals(_banInfo.banType.ToString()));
                        if (idx2 != -1)
                        {
                            banType.value = idx2;
                        }

                        // TotalMinutes is a double, so 90 seconds shows as "1.5"; ban parsing
                        // accepts that form.
                        banMinutes.text = _banInfo.remainingTime.TotalMinutes.ToString();
                    }
                    // Runs whether or not ban info was returned.
                    GFFOnlineManager.Instance.Disconnect();
                });
        });
    }

    #endregion

    #region Private methods
    
    public void UpdateInputUserIDs(string _text)
    {
        playerIDs = _text;
    }
    
    #endregion
    
}
