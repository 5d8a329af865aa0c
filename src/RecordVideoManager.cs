/*
 * Gives single-instance access to the scene's video recording component. Instance looks the
 * component up on first use and caches it. Combat exit reasons decide whether a recording is
 * stopped or discarded. The availability checks all report false.
 */
using System;
using UnityEngine;

public class RecordVideoManager: MonoBehaviour
{
    private static RecordVideoManager instance;
    public static RecordVideoManager Instance
    {
        get
        {
            // The lookup runs again whenever the cached reference is null, including after the
            // object has been destroyed.
            if (instance == null)
            {
                instance = UnityEngine.Object.FindObjectOfType<RecordVideoManager>();
            }
            return instance;
        }
    }
    public bool IsRecordVideoAvilable()
    {
        return false;
    }

    public void RecordCombatFinish(CombatManager.EXIT_REASON _reason)
    {
        // MATCH_ENDED stops the recording. Every other listed reason discards it, and any unlisted
        // reason does nothing.
        switch(_reason)
        {
            case CombatManager.EXIT_REASON.CONNECTION_LOST:
            case CombatManager.EXIT_REASON.ERROR:
            case CombatManager.EXIT_REASON.FIND_NEXT:
            case CombatManager.EXIT_REASON.REPLAY_EXIT:
            case CombatManager.EXIT_REASON.SURRENDER_BEFORE_BATTLE:
            case CombatManager.EXIT_REASON.SURRENDER_DURING_BATTLE:
            case CombatManager.EXIT_REASON.TIME_OUT:
            case CombatManager.EXIT_REASON.EXIT:
                {
                    Discard();
                    break;
                }
            case CombatManager.EXIT_REASON.MATCH_ENDED:
                {
                    StopRecord();
                    break;
                }
        }
    }

    public bool IsRecording() { return false;  }

    public void StartRecord()
    {
    }

    public void StopRecord()
    {
    }

    public void Preview()
    {
    }

    public void Discard()
    {
    }

    public bool RecordingAvailable { get { return false;  } }
}
