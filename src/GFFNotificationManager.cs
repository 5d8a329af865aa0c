/*
 * MonoBehaviour component that declares no fields or methods.
 */
using UnityEngine;
using GeneraNeuron;

public class GFFNotificationManager : MonoBehaviour {


}
