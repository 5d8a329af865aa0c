/*
 * On scene start, makes sure the map HUD and map manager singletons exist and are active,
 * instantiating their prefabs from Resources when absent. Half a second later, it loads the
 * particle prefab asynchronously.
 */
using UnityEngine;

public class WorldMapHudFactory : MonoBehaviour {
    private const string k_prefabName = "MapHud";
    private const string k_particlesName = "MapParticles";
    private const string k_managerPrefab = "MapManager";
    private const float k_particleDelay = .5f;

    [SerializeField]
    private Tutorial m_tutorial;

    private void Awake() {
        if (MapHud.Instance == null) {
            Create();
        } else if (!MapHud.Instance.transform.root.gameObject.activeSelf) {
            MapHud.Instance.transform.root.gameObject.SetActive(true);
        }

        if (MapManager.Instance == null) {
            CreateManager();
        } else if (!MapManager.Instance.transform.root.gameObject.activeSelf) {
            MapManager.Instance.transform.root.gameObject.SetActive(true);
            // After reactivation, the tutorial is reassigned and Awake is called by hand so the
            // manager sets up again with this scene's tutorial.
            MapManager.Instance.tutorial = m_tutorial;
            MapManager.Instance.Awake();
        }

        // Invoke takes the method name as a string, so renaming LoadParticles requires updating
        // this call.
        Invoke("LoadParticles", k_particleDelay);
    }

    private void Create() {
        var prefab = Resources.Load(k_prefabName);
        if (prefab != null) {
            var instance = (GameObject)Instantiate(prefab);
            if (instance != null) {
                // Renamed to drop the "(Clone)" suffix that Unity adds to instantiated objects.
                instance.name = k_prefabName;
            }
        }
    }

    private void CreateManager() {
        var prefab = Resources.Load(k_managerPrefab);
        if (prefab != null) {
            var instance = (GameObject)Instantiate(prefab);
            if (instance != null) {
                instance.name = k_managerPrefab;
                instance.GetComponentInChildren<MapManager>().tutorial = m_tutorial;
            }
        }
    }

    private void LoadParticles() {
        var request = Resources.LoadAsync<GameObject>(k_particlesName);
        // Runs when the load finishes; a missing asset skips instantiation, and each Awake spawns
        // a new particle instance.
        request.completed += (response) => {
            if (response.isDone && request.asset != null) {
                var instance = (GameObject)Instantiate(request.asset);
                if (instance != null) {
                    instance.name = k_particlesName;
                }
            }
        };
    }
}
