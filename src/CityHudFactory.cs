/*
 * Ensures that a CityHud exists when a scene loads. The first factory loads the CityHud prefab
 * from Resources and instantiates it. Later factories only hand over their username text, and only
 * if the existing hud has none. In Start, a hud whose root object is inactive is given the active
 * scene's build index through OnLevelWasLoaded.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CityHudFactory : MonoBehaviour
{

    private const string k_prefabName = "CityHud";

    [SerializeField]
    private Text m_userName3d = null;

    private void Awake()
    {
        if (CityHud.Instance == null)
        {
            Create();
        }
        else if (CityHud.Instance.userName3d == null)
        {
            CityHud.Instance.userName3d = m_userName3d;
        }
    }

    void Start()
    {
        if (CityHud.Instance != null && CityHud.Instance.transform.root.gameObject.activeSelf == false)
        {
            Scene scene = SceneManager.GetActiveScene();
            CityHud.Instance.OnLevelWasLoaded(scene.buildIndex);
        }
    }

    #region private methods
    private void Create()
    {
        // If the prefab is missing, is not a GameObject, or has no CityHud child, nothing is wired
        // up and no error is raised.
        Object obj = Resources.Load(k_prefabName);
        if (obj != null)
        {
            GameObject go = Instantiate(obj) as GameObject;
            if (go != null)
            {
                go.name = k_prefabName;
                CityHud hud = go.GetComponentInChildren<CityHud>();
                if (hud != null)
                {
                    hud.userName3d = m_userName3d;
                    //Se o manager da cidade ja foi inicializado antes da tentativa de criar a Hud forca a 
                    //inicializacao aqui pois o evento nao vai ser mandado mais.
                    if (CityManager.Instance != null && CityManager.Instance.IsSetup == true)
                    {
                        // This runs only after the hud has received the username text, so the
                        // forced initialization sees the same state the event path would.
                        hud.HandleOnEndedInitialization();
                    }
                }
            }
        }
    }

    #endregion

}
