/*
 * Displays one player leaderboard row from a GameSparks leaderboard entry. It reads fame from the
 * entry and division and level from the response's "extraData" script data, and colours the row by
 * rank parity or as the active player. For social leaderboards it also loads the player's Facebook
 * picture in a coroutine. Tapping the row opens the options tooltip for that user.
 */
using System.Collections;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class GFFRankingRow : MonoBehaviour
{
    public string userID;
    public string url;
    public string facebookID;
    public Text rankPosTxt;
    public Text lvlTxt;
    public Text fameTxt;
    public Text playerNameTxt;
    public RebornButton rowBtn;
    public Color colorPar;
    public Color colorImpar;
    public Color colorActiveUser;
    public Image profileFacebookPic;
    public Image profileFacebookBorder;
    public Image profileImage;
    public Image scoreImage;
    public DivisionLogo divisionImage;
    public PlayerOptionsTooltip optionsTooltip;
    public LeagueEvent league;
    private Texture2D facebookPicture;

    public void OnEnable()
    {
        rowBtn.OnClickEvent += OnRowTouch;
    }
    public void OnDisable()
    {
        rowBtn.OnClickEvent -= OnRowTouch;
    }
    /// <summary>
    /// Clears the sprite and unloads the downloaded texture when the row is destroyed.
    /// </summary>
    public void OnDestroy()
    {
        profileFacebookPic.sprite = null;
        Resources.UnloadAsset(facebookPicture);
    }

    private void OnRowTouch(GameObject _target)
    {
        optionsTooltip.Initialize(userID, this.transform.position);
    }

    public void  SetInfoToInitialize(LeaderboardDataResponse._LeaderboardData _data, GameSparks.Api.Responses.LeaderboardDataResponse _completeResponse,bool _social,bool _noFriends, bool _isActivePlayer, Sprite _scoreImage)
    {
        
        int fame=0;
        int div=0;
        int level=0;
        userID = _data.UserId;
        // Fame, division and level stay 0 unless the response's "extraData" contains an entry for
        // this user id.
        if (_completeResponse.ScriptData!=null)
        {
            GSData extraDataGS = _completeResponse.ScriptData.GetGSData("extraData");
            GSData userGS = extraDataGS.GetGSData(_data.UserId);
            if (userGS!=null)
            {
                fame = (int)(_data.GetNumberValue("SCORE1") ?? 0);
                div = userGS.GetInt("division") ?? 0;
                level = userGS.GetInt("level") ?? 0;
            }
        }
        if(_social)
        {
            StartCoroutine(getFBPicture(_data));
        }
        else
        {
            profileFacebookPic.enabled = false;
            profileFacebookBorder.enabled = false;
            profileImage.enabled = false;
        }
        int rank = (int)(_data.Rank ?? 0);
        ColorRow(_isActivePlayer, rank);
        // For a social board with no friends, the row shows the local player's own data at rank 1
        // instead of the entry.
        if (_social&&_noFriends)
        {
            Initialize(GameFSM.userSaveGame.GetUserInfo(), _scoreImage);
        }
        else if (_data != null)
        {
            Initialize(_data.UserName,fame, div, rank, level, _scoreImage);
        }
    }

    public void Initialize(UserInfo _user, Sprite _scoreImage)
    {
        Initialize(_user.Username, _user.GetFame(false), _user.GetDivision(false), 1, _user.GetLevel(false), _scoreImage);
    }

    public void Initialize(string _userName, int _fame, int _division, int _rank, int _cityLevel, Sprite _scoreImage)
    {
        // For example, rank 5 is shown as "5.".
        rankPosTxt.text = (_rank.ToString() + ".");
        divisionImage.Initialize(league, _division);
        // The level is shown one higher than stored: 0 displays "1".
        lvlTxt.text = (_cityLevel + 1).ToString();
        fameTxt.text = _fame.ToString();
        playerNameTxt.text = _userName;
        RebornLocalizationExt.ArabicFix(playerNameTxt);
        scoreImage.sprite = _scoreImage;
    }

    public void ColorRow(bool _isActivePlayer, int _rank)
    {
        if (!_isActivePlayer)
        {
            // Compares float and integer halves to test for an even rank: rank 3 gives 1.5 against
            // 1 and is odd (colorImpar), while rank 4 gives 2 against 2 and is even (colorPar).
            if ((float)_rank / 2 == _rank / 2)
                GetComponent<Image>().color = colorPar;
            else
                GetComponent<Image>().color = colorImpar;
        }
        else
        {
            GetComponent<Image>().color = colorActiveUser;
        }

    }

    public IEnumerator  getFBPicture(LeaderboardDataResponse._LeaderboardData _data)
    {
        // Uses the "FB" external id to request a square profile picture from the Facebook Graph
        // API.
        string id = _data.ExternalIds.GetString("FB");
        var www = new WWW("http://graph.facebook.com/" + id + "/picture?type=square");
        yield return www;
        // The 25x25 texture is resized by LoadImageIntoTexture to match the downloaded image; the
        // sprite is then centred at 100 pixels per unit.
        facebookPicture = new Texture2D(25, 25);
        www.LoadImageIntoTexture(facebookPicture);
        var rec = new Rect(0, 0, facebookPicture.width, facebookPicture.height);
        profileFacebookPic.sprite = Sprite.Create(facebookPicture, rec, new Vector2(0.5f, 0.5f), 100);
        profileFacebookPic.enabled = true;
        profileFacebookBorder.enabled = true;
    }

}
