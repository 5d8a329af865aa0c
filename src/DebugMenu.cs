/*
 * Holds the serialized look and layout settings of a debug menu (a GUI skin, font size, offset and
 * size) plus a read-only active flag. ExecuteInEditMode makes its Unity callbacks run in the
 * editor too.
 */
using static FSM;
using GameSparks.Api.Requests;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using ElmeNex.RPGElements;

[ExecuteInEditMode]
public class DebugMenu : MonoBehaviour
{
    [SerializeField]
    private GUISkin skin;
    private bool isDevelopment;

    public bool IsActiveDebug { get { return isActiveDebug; } }

    private bool isActiveDebug;
    [SerializeField]
    int fontSize = 10;
    [SerializeField]
    Vector2 offset = Vector2.zero;
    [SerializeField]
    Vector2 size = new Vector2(0.1F, 0.035F);
}
