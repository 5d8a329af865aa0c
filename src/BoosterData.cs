/*
 * Scene component holding a booster's id, object path, duration, type and value.
 */
using UnityEngine;

[System.Serializable]
public class BoosterData : MonoBehaviour
{   
    public string id;
    public string objPath;
    public float duration;
    public BoosterType type;
    public float value;
}
