/*
 * Caches the sibling Reporter in Awake and forwards every OnGUI pass to its OnGUIDraw.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour
{
    void Awake()
    {
        reporter = gameObject.GetComponent<Reporter>();
    }

    void OnGUI()
    {		
        reporter.OnGUIDraw();
    }
	
    private Reporter reporter;
}
