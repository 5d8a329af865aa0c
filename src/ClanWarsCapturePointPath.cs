/*
 * Colours the line between two point visuals by ownership: myClanColor when both points belong to
 * my team, canAttackColor when only one does, and neutralColor otherwise. Refresh is driven by
 * each endpoint's state-change handler, and both visuals must already have capturePoint assigned,
 * because the owners are read from them.
 */
using UnityEngine;

public class ClanWarsCapturePointPath : MonoBehaviour
{
    [SerializeField] private ClanWarsCapturePointVisual pointA;
    [SerializeField] private ClanWarsCapturePointVisual pointB;
    [SerializeField] private LineRenderer pathLineRenderer;

    [SerializeField] private Color myClanColor                  = Color.blue;
    [SerializeField] private Color canAttackColor               = Color.green;
    [SerializeField] private Color neutralColor                 = Color.grey;

    public void Refresh()
    {
        ConfigurePath();
    }

    private void ConfigurePath()
    {
        // Reads the owner live from the model, so the colour is correct only when Refresh runs
        // after ownership changes.
        if(pointA.capturePoint.Owner == CapturePointOwner.MYTEAM && pointB.capturePoint.Owner == CapturePointOwner.MYTEAM)
        {
            ChangeLineRendererColor(myClanColor);
        }
        else if (pointA.capturePoint.Owner == CapturePointOwner.MYTEAM || pointB.capturePoint.Owner == CapturePointOwner.MYTEAM)
        {
            ChangeLineRendererColor(canAttackColor);
        }
        else
        {
            ChangeLineRendererColor(neutralColor);
        }
    }

    private void ChangeLineRendererColor(Color _color)
    {
        pathLineRenderer.startColor = _color;
        pathLineRenderer.endColor   = _color;
    }
}
