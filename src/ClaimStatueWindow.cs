/*
 * A yes/no window that shows a statue's claim orbs. The statue overload ignores a null statue and
 * passes the statue's orb collection to the icon pair.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClaimStatueWindow : YesNoWindow
{
    public GFFOrbIconPair orbiconPair;

    public void SetClaimOrbs(SculptorStatue _statue)
    {
        if (_statue != null)
        {
            OrbCollection collection = _statue.GetClaimOrbs();
            SetClaimOrbs(collection);
        }
    }

    public void SetClaimOrbs(OrbCollection _orbCollection)
    {
        orbiconPair.Set(_orbCollection);
    }
}
