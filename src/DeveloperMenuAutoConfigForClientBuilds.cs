/*
 * Sets up a client build for a developer session once the game scene is ready, using options
 * chosen in the Inspector. It subscribes to GameFSM.SceneInitialized while enabled. When the event
 * fires, it either switches itself off or starts a coroutine. After half a second, the coroutine
 * applies the tutorial flag and goes to the city. On a first execution it first builds the city to
 * a level, names the user, adds resources and unlocks map paths.
 */
using System.Collections;
using UnityEngine;

public class DeveloperMenuAutoConfigForClientBuilds : MonoBehaviour
{
    [SerializeField]
    private bool m_useBuildCustomDataOptions;
    [SerializeField]
    private DeveloperAutoConfigGameDataOptions m_customGameDataOptions;

    /// <summary>
    /// Taken from the scene in Awake, so a DeveloperMenu must already exist there; the coroutine
    /// calls it later.
    /// </summary>
    private DeveloperMenu m_developerMenu;

    private void Awake()
    {
        m_developerMenu = FindObjectOfType<DeveloperMenu>();
    }

    private void OnEnable()
    {
        GameFSM.SceneInitialized += GameFsmOnSceneInitialized;
    }

    private void OnDisable()
    {
        GameFSM.SceneInitialized -= GameFsmOnSceneInitialized;
    }

    private void GameFsmOnSceneInitialized(UserInfo _userinfo)
    {
        // Deactivating the object also runs OnDisable, which unsubscribes this handler, so later
        // scene initializations are ignored.
        if (!m_useBuildCustomDataOptions)
        {
            this.gameObject.SetActive(false);
            return;
        }
        
        StartCoroutine(DelayedChanges());
    }

    private IEnumerator DelayedChanges()
    {
        // The half-second wait runs before any DeveloperMenu or GameFSM call.
        yield return new WaitForSeconds(0.5f);
        DeveloperMenu.TutorialEnabled = m_customGameDataOptions.enableTutorials;
        
        if (!GameFSM.Instance.FirstExecution)
        {
            m_developerMenu.ToCity();
        }
        else
        {
            // First execution only: the city, user name, resources and unlocked paths are all set
            // before ToCity switches scenes.
            m_developerMenu.CreateCityTolevel(m_customGameDataOptions.cityLevel);
            GameFSM.userSaveGame.GetUserInfo().SetUserName(m_customGameDataOptions.cityName);
            foreach (var gffResourcesCollection in m_customGameDataOptions.resourcesToAdd)
            {
                // Each entry in resourcesToAdd is added in list order; an empty list adds nothing.
                GFFResourcesManager.Instance.TryAdd(gffResourcesCollection.type, gffResourcesCollection.quantity, null, false, true, true);
            }

            MapManager.UnlockPaths(m_customGameDataOptions.pathToUnlock, m_customGameDataOptions.missionToUnlock, m_developerMenu.mapManager);
            m_developerMenu.ToCity();
        }
    }
}
