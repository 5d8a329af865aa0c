using UnityEngine;

/// <summary>
/// Full-screen notice that blocks play while the player is under maintenance; kept across scene
/// loads.
/// </summary>
public class BlockPlayWindow : MonoBehaviour
{
}
