/*
 * Base for content panels under the clan window; Initialize stores the owning window for
 * callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class ClanWindowBaseContent : MonoBehaviour
{
    public ClanWindow mainWindow;

    public virtual void Initialize (ClanWindow _mainWindow)
    {
        mainWindow = _mainWindow;
    }
}
