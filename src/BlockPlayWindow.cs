using UnityEngine;

/// <summary>
/// Full-screen notice that blocks play (e.g. a required update); kept across scene loads.
/// </summary>
public class BlockPlayWindow : MonoBehaviour
{
}
