using UnityEngine;

/// <summary>
/// Class to admin all the comon functionality of the mission buttons
/// </summary>
public abstract class MapMission : MonoBehaviour
{
    public BaseMatch mission;
    [HideInInspector]
    public string path;

    public AbstractMissionButton uiBtn;

    private void Awake()
    {
    }

    public void Toggle3dButton(bool _toggle)
    {
    }
}
