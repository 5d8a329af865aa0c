/*
 * Base for windows with category tab buttons over a grid whose contents subclasses build in
 * LoadGrid and clear in CleanGrid. Selecting a tab restores the previous tab, clears the grid,
 * loads the tab's index, then tints the tab and makes it non-interactive. Without buttons, the
 * category index goes straight to LoadGrid. ReloadGrid repeats the load for the last selected
 * index.
 */
using UnityEngine;

public abstract class GFFGridWindow : GFFWindow
{
	
	public RebornButton[] buttons;
	public Color colorForSelectedButtons;
	public Transform gridTransform;
	private RebornButton activeButton;
    private int lastButtonIndex;

    public abstract void LoadGrid(int _category);

    public abstract void CleanGrid();
	
	protected override void Awake ()
	{
        base.Awake();
		if (buttons.Length > 0)
		{
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].OnClickEvent += ButtonClickedHandler;
				buttons[i].GetComponent<UnityEngine.UI.Image>().color = Color.white;
			}
		}		
	}
	
	public override void Open ()
	{
		base.Open ();
		if (buttons.Length > 0)
		{
			// Opening without a category always selects the first tab.
			ButtonClickedHandler(GetButton(0).gameObject);
		}
		else
		{
			LoadGrid(0);
		}
	}

    public virtual void Open(int _category)
    {
        base.Open();
        if (buttons.Length > 0)
        {
            ButtonClickedHandler(GetButton(_category).gameObject);
        }
        else
        {
            LoadGrid(_category);
        }
    }
	 
	public override void Close (bool _withAnimation = true)
	{
        base.Close( _withAnimation );
		CleanGrid();
	}
    
	public void ButtonClickedHandler(GameObject _gameObject)
	{
		lastButtonIndex = GetButtonIndex(_gameObject);

		// Restores the previously selected tab's color and clickability before switching.
		if (activeButton != null)
		{
			activeButton.GetComponent<UnityEngine.UI.Image>().color = Color.white;
			activeButton.interactable = true;
		}	
		activeButton = GetButton(lastButtonIndex);
		CleanGrid();
		LoadGrid(lastButtonIndex);
		activeButton.GetComponent<UnityEngine.UI.Image>().color = colorForSelectedButtons;
		activeButton.interactable = false;
	}
    
	/// <summary>
	/// Returns the button's position in buttons. If the object is not one of them, the result
	/// equals buttons.Length.
	/// </summary>
	public int GetButtonIndex(GameObject _gameObject)
	{
		int _index = 0;
		RebornButton _selectedButton = _gameObject.GetComponent<RebornButton>();
		foreach (RebornButton button in buttons)
		{
			if (button == _selectedButton)
			{
				break;
			}
			_index++;
		}
		return _index;
	}

	public RebornButton GetButton(int _index)
	{
		return buttons[_index];
	}

    /// <summary>
    /// Rebuilds the last selected category without changing the tab highlight.
    /// </summary>
    public void ReloadGrid()
    {
        CleanGrid();
        LoadGrid(lastButtonIndex);
    }
}
