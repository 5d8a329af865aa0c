using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty component with no behaviour of its own; it only marks a GameObject.
/// </summary>
public class ModuleCustomizationInventaryColors : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
