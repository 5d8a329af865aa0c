/*
 * Only a yes answer runs the base callback and then restarts the game. A no answer does nothing.
 */
using UnityEngine;

public class ConcurrentLoginConflictWindow : YesNoWindow 
{
    protected override void BuyCallbackWrapper(bool _yes)
    {
        if (_yes == true)
        {
            base.BuyCallbackWrapper(true);
            GameFSM.Instance.RestartGame(null);
        }
    }
}
