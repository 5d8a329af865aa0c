/*
 * A MonoBehaviour component whose only state is a private float timer.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class GFFPhysicsSimulator : MonoBehaviour
{
    float timer;
}
