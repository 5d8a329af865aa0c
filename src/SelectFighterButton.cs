/*
 * Shows how many fighters of one type are left to place, starting from three. Each
 * FighterInstantiated call lowers the count, redraws the "xN" label and disables the button at
 * zero.
 */
using UnityEngine;
using UnityEngine.UI;


public class SelectFighterButton : MonoBehaviour
{
    public Text fighterQuantity;

	public GameObject fighter;

	public FighterTypes fighterType;

	private int currentFighterQuantity = 3;

	void Start()
	{		
		fighterQuantity.text = string.Format("x{0}", currentFighterQuantity.ToString());
		fighterQuantity.ArabicFix();
	}

    public void FighterInstantiated()
    {
		currentFighterQuantity--;
		fighterQuantity.text = string.Format("x{0}", currentFighterQuantity.ToString());
		fighterQuantity.ArabicFix();
		if (currentFighterQuantity <= 0)
		{
			GetComponent<Button>().interactable = false;
		}
	}

	public bool AreEnoughFighters()
	{
		return currentFighterQuantity > 0;
	}
}
