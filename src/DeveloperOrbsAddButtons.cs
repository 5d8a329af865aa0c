/*
 * Developer panel row for one orb kind, picked by the Inspector's color and size. It shows that
 * orb's stored quantity, adds a typed amount to it, or resets it to zero. Each method rebuilds the
 * key from color and size and then reads or changes OrbManager.Instance.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class DeveloperOrbsAddButtons : MonoBehaviour {

	//INSPECTOR SETTINGS

	public OrbManager.OrbSize size;
	public OrbManager.OrbColor color;
	
	public InputField valueToAddInput;
	public Text resourceQuantity; // Where to put the quantity

	public void Update()
	{
		// The label is refreshed every frame except while the input field has focus.
		if(!this.valueToAddInput.isFocused)
		{
			var key = OrbManager.GetKey(this.color, this.size);
			this.resourceQuantity.text = OrbManager.Instance.GetOrbQuantity(key).ToString();
		}
	}

	public void AddResource()
	{
		var key = OrbManager.GetKey(this.color, this.size);
		// An empty field adds nothing. Non-numeric text makes int.Parse throw a FormatException.
		if (string.IsNullOrEmpty(this.valueToAddInput.text))
		{
			return;
		}
		var valueToAdd = int.Parse(this.valueToAddInput.text);
		OrbManager.Instance.Add(key, valueToAdd);
		this.resourceQuantity.text = OrbManager.Instance.GetOrbQuantity(key).ToString();
	}

	public void ResetButton()
	{
		var key = OrbManager.GetKey(this.color, this.size);
		// Subtracting the current quantity brings the count to zero; for example, 12 orbs minus 12
		// leaves 0.
		var valueToSubtract = OrbManager.Instance.GetOrbQuantity(key);
		OrbManager.Instance.Substract(key, valueToSubtract);
		this.resourceQuantity.text = OrbManager.Instance.GetOrbQuantity(key).ToString();
		
		this.valueToAddInput.text=  string.Empty;
	}

}
