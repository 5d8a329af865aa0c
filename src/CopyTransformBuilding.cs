using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif
public class CopyTransformBuilding : MonoBehaviour
{
    public string path = "Assets/Data/GFF Prefabs/Resources/Buildings/Logic/";
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
