// Stand-in for the UniAndroidPermission plug-in (UniAndroidPermission): the component the game places in the scene;
// there are no Android runtime permissions to ask for here.
using UnityEngine;

public class UniAndroidPermission : MonoBehaviour
{
}
