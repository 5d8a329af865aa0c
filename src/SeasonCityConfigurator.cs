/*
 * Sets up a season city by having its merchant and spin buildings each initialize themselves when
 * Initialize is called; both fields must be assigned first.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class that represents a full season city.
/// </summary>
public class SeasonCityConfigurator : MonoBehaviour
{
    //---------------------------------------------------------------------/
    // Public Attributes
    //---------------------------------------------------------------------/
    public SeasonEventMerchant merchant;
    public SeasonEventSpin spin;

    //---------------------------------------------------------------------/
    // Methods
    //---------------------------------------------------------------------/
    public void Initialize()
    {
        // Each building gets its own GameObject's name, so renaming that object in the scene
        // changes the name it is set up with.
        merchant.ManuallyInitializeBuilding(merchant.gameObject.name);
        spin.ManuallyInitializeBuilding(spin.gameObject.name);
    }

}
