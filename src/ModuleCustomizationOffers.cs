using UnityEngine;
using UnityEngine.UI;
using Reserve.CustomizationSystem;

/// <summary>
/// Empty component with no behaviour of its own; it only marks a GameObject.
/// </summary>
public class ModuleCustomizationOffers : MonoBehaviour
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
