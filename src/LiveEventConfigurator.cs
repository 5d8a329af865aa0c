/*
 * ScriptableObject asset that stores one live event, with get and set access and a call that bumps
 * that event's version.
 */
using UnityEngine;

public class LiveEventConfigurator : ScriptableObject
{
    [SerializeField]
    private SerializableLiveEvent m_liveEvent;

    public SerializableLiveEvent GetLiveEvent()
    {
        return m_liveEvent;
    }

    public void SetEvent(SerializableLiveEvent _event)
    {
        m_liveEvent = _event;
    }

    public void UpdateLiveEventVersion()
    {
        m_liveEvent.UpdateVersion();
    }
}
