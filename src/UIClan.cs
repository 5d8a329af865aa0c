/*
 * Holds the clan banner sprite sets, role icons and default banner strings set in the inspector,
 * and serves them through static lookups that read the first registered instance. Its static state
 * (the instance, the availability flag, the refresh-in-progress flag and the chosen default banner
 * index) is shared by every caller. Scene, online-init, connection-lost, authentication and
 * availability events all recompute the availability flag. A clan fetch stores its result in
 * Clan.Current and then refreshes the overview panel and the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649
public class UIClan : MonoBehaviour
{

    [SerializeField]
    private Sprite[] bannerIcons;
    [SerializeField]
    private Sprite[] bannerPatterns;
    [SerializeField]
    private Sprite[] bannerFrames;
    [SerializeField]
    private int bannerShapeCount = 2;
    [SerializeField]
    private Sprite[] roleIcons;

    [SerializeField]
    private string[] defaultBanners = new string[] { "AAACAAEAGQMU", "BAALAAYDHwUU", "AQkNABMDDQ0C", "BgEAABMCEgAS", "BwkEABUMBAQW", "CgkFABUGDAwQ", "CwoJAAMEBQUE", "DAgPABMGBQUE", "DQQEABQGBQQF", "DggOAAECDAMM" };

    /// <summary>
    /// A non-negative value makes GetDefaultBanner return that entry, clamped to the last index; -1
    /// leaves the random pick in use.
    /// </summary>
    [SerializeField]
    private int debugBannerIndex = -1;

    /// <summary>
    /// Static, so the random default banner picked on the first call is reused by later calls while
    /// this field keeps its value.
    /// </summary>
    private static int bannerIndex = -1;

    #region Him
    [SerializeField]
    private UIClanPopup clanPopup;
    [SerializeField]
    private UIClanOverview myClanPanel;

    private static bool refreshIsRunning = false;

    private bool hasClan;

    private static UIClan instance;

    /// <summary>
    /// These counts report 0 when no instance is registered.
    /// </summary>
    public static int IconCount { get { return instance != null ? instance.bannerIcons.Length : 0; } }
    public static int PatternCount { get { return instance != null ? instance.bannerPatterns.Length : 0; } }
    public static int FrameCount { get { return instance != null ? instance.bannerFrames.Length : 0; } }
    public static int ShapeCount { get { return instance != null ? instance.bannerShapeCount : 0; } }

    private static bool isAvailable;
    public static bool IsAvailable { get { return isAvailable; } }

    public static Sprite GetBannerIcon(int index)
    {
        if (instance != null)
        {
            // Out-of-range indices, negatives included, fall back to the first sprite; for
            // example, index 7 with 5 icons returns icon 0.
            if (index >= 0 && index < instance.bannerIcons.Length)
                return instance.bannerIcons[index];
            else
                return instance.bannerIcons[0];
        }

        return null;
    }

    public static Sprite GetBannerPattern(int index)
    {
        if (instance != null)
        {
            if (index >= 0 && index < instance.bannerPatterns.Length)
                return instance.bannerPatterns[index];
            else
                return instance.bannerPatterns[0];
        }

        return null;
    }

    public static Sprite GetBannerFrame(int index)
    {
        if (instance != null)
        {
            if (index >= 0 && index < instance.bannerFrames.Length)
                return instance.bannerFrames[index];
            else
                return instance.bannerFrames[0];
        }

        return null;
    }

    public static Sprite GetRoleIcon(ClanRole role)
    {
        var i = (int)role;
        // Unlike the banner lookups, an out-of-range role gives null rather than the first icon.
        if (instance != null && i >= 0 && i < instance.roleIcons.Length)
            return instance.roleIcons[i];

        return null;
    }

    public static void GetMyClanAndRefresh()
    {
        // While a request is pending, further calls return at once and are not queued.
        if (!refreshIsRunning)
        {
            refreshIsRunning = true;
            var manager = GFFOnlineManager.Instance;
            manager.GetMyClan((clan, success) =>
            {
                // Cleared before the success check, so a failed request does not block later
                // refreshes.
                refreshIsRunning = false;
                if (success)
                {
                    // Clan.Current is stored even when no UIClan instance exists; only the UI
                    // refresh is skipped.
                    Clan.Current = clan;
                    if (instance != null)
                    {
                        instance.hasClan = Clan.HasClan;
                        // The overview panel is refreshed only when a clan exists, but the popup
                        // is refreshed either way.
                        if (Clan.HasClan)
                            instance.myClanPanel.RefreshContent(Clan.Current);
                        instance.clanPopup.RefreshContent(Clan.Current);
                    }
                }
            });
        }
    }

    public static string GetDefaultBanner()
    {
        if (instance.debugBannerIndex >= 0)
        {
            // With 10 default banners, a debug index of 12 is rewritten to 9 and stays that way in
            // the field.
            if (instance.debugBannerIndex > instance.defaultBanners.Length - 1)
                instance.debugBannerIndex = instance.defaultBanners.Length - 1;
            return instance.defaultBanners[instance.debugBannerIndex];
        }

        if (bannerIndex < 0)
            bannerIndex = UnityEngine.Random.Range(0, instance.defaultBanners.Length);

        return instance.defaultBanners[bannerIndex];
    }

    public static void OpenClanPopup()
    {
        if (instance != null)
            instance.clanPopup.Open();
    }
    #endregion

    #region Main methods

    private void Awake()
    {
        // The first instance wins, but later ones still subscribe to the events below.
        if (instance == null)
            instance = this;

        GameFSM.SceneInitialized += GameFSM_SceneInitialized;
        GameFSM.OnOnlineInitialized += CheckConnection;

        GFFOnlineManager.OnInternetConnectionLost += CheckConnection;
        GFFOnlineManager.OnAuthenticated += GFFOnlineManager_OnAuthenticated;
        GFFOnlineManager.OnAvailable += GFFOnlineManager_OnAvailable;
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the static reference; the unsubscriptions mirror
        // Awake so no handler stays attached to a destroyed object.
        if (instance == this)
            instance = null;

        GameFSM.SceneInitialized -= GameFSM_SceneInitialized;
        GameFSM.OnOnlineInitialized -= CheckConnection;

        GFFOnlineManager.OnInternetConnectionLost -= CheckConnection;
        GFFOnlineManager.OnAuthenticated -= GFFOnlineManager_OnAuthenticated;
        GFFOnlineManager.OnAvailable -= GFFOnlineManager_OnAvailable;
    }

    private void Update()
    {
        // Refreshes the panel once, on the frame where a clan appears after the previous frame had
        // none.
        if (!hasClan && Clan.HasClan)
            myClanPanel.RefreshContent(Clan.Current);
        hasClan = Clan.Current != null;
    }

    #endregion

    #region Events

    /// <summary>
    /// The event handlers ignore their arguments and only recompute availability.
    /// </summary>
    private void GameFSM_SceneInitialized(UserInfo _userInfo)
    {
        CheckConnection();
    }

    private void GFFOnlineManager_OnAuthenticated(string _userId)
    {
        CheckConnection();
    }

    private void GFFOnlineManager_OnAvailable(bool _available)
    {
        CheckConnection();
    }

    #endregion

    #region Private method

    private void CheckConnection()
    {
        // A missing manager counts as unavailable.
        if (GFFOnlineManager.Instance == null)
            isAvailable = false;
        else
            isAvailable = GFFOnlineManager.Instance.IsReady();
    }

    #endregion

}
