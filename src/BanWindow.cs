using UnityEngine;

/// <summary>
/// Full-screen notice shown to a banned player; kept across scene loads.
/// </summary>
public class BanWindow : MonoBehaviour
{
}
