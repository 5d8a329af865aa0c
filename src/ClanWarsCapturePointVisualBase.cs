/*
 * Base for point visuals that the map refreshes with a model and the map itself.
 */
using UnityEngine;

public abstract class ClanWarsCapturePointVisualBase : MonoBehaviour
{
	public abstract void RefreshVisual(ClanWarsCapturePoint _capturePoint, ClanWarsMap _map);
}
