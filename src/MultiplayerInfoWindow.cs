/*
 * Window type adding nothing beyond GFFWindow's own behaviour.
 */
using UnityEngine;

public class MultiplayerInfoWindow : GFFWindow
{
}
