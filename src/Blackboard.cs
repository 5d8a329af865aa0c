/*
 * Keeps shared values (camera positions, the combat auto mode, a level preset and render texture
 * formats) on one persistent object reached through Instance, which builds it from a prefab on
 * first use.
 */
using UnityEngine;

public class Blackboard : MonoBehaviour {

	public static RenderTextureFormat androidAlphaRTFormat;
	public static RenderTextureFormat pcRendertextureFormat;

	public static RenderTextureFormat iosAlphaRTFormat;
	public Vector3 cityCamPos;
	public Vector3 mapCamPos;
	public Vector3 clanWarsMapCamPos;
	public CombatManager.AUTO_MODE autoMode = CombatManager.AUTO_MODE.NONE;
	public CombatLevelPreset tempLevelPreset;

	private static Blackboard instance;
	public static Blackboard Instance {
		get {
			if(instance == null) {
				// This will only work if the Blackboard prefab is located in a Resources folder

				string tResourcePath = "Blackboard";
				Blackboard blackboardPrefab = Resources.Load<Blackboard>(tResourcePath);
				// When no prefab loads, nothing is cached, so each later access tries the load
				// again and also gets null.
				if(blackboardPrefab == null) {
					return null;
				}
				Instance = Instantiate(blackboardPrefab);
				Instance.name = blackboardPrefab.name;
				DontDestroyOnLoad(Instance.gameObject);
			}

			return instance;
		}
		private set{
			instance = value;
		}
	}

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		instance = null;
	}

	public void Initialize() {
		Instance = this;
	}

	/// <summary>
	/// True when any bit of _consumableType is also set in _validConsumableTypes; a zero type
	/// always gives false.
	/// </summary>
	public static bool HasConumableTypeInFlagedEnum(ConsumableType _consumableType, ConsumableType _validConsumableTypes) {
		return ( ( _validConsumableTypes & _consumableType ) != 0 );
	}
}
