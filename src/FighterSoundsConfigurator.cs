/*
 * Loads a sound and FX container asset from Resources and assigns it to the fxContainer field of a
 * fighter's combat or city component. The load path is soundsPath, then the folder name, then the
 * container name. For example, "SoundAndFXContainers/" + "Combat/" + combatSoundsContainer.
 */
using UnityEngine;

public class FighterSoundsConfigurator : MonoBehaviour
{
    public string citySoundsContainer;
    public string combatSoundsContainer;
    [SerializeField]
    private string soundsPath = "SoundAndFXContainers/";
    [SerializeField]
    private string combatSoundsFolderName = "Combat/";
    [SerializeField]
    private string citySoundsFolderName = "City/";

    public void LoadCombatSounds(Object _abstractFXSounds)
    {
        // The argument must really be an AbstractFighterFXAndSound. Otherwise the "as" cast yields
        // null and the assignment below throws a NullReferenceException.
        AbstractFighterFXAndSound sounds = _abstractFXSounds as AbstractFighterFXAndSound;
        // Resources.Load returns null when no asset of that type exists at the path, and
        // fxContainer is then set to null.
        FXHitContainerCombat container = Resources.Load<FXHitContainerCombat>(this.soundsPath + this.combatSoundsFolderName + this.combatSoundsContainer);
        sounds.fxContainer = container;
    }

    public void LoadCitySounds(Object _abstractFXSounds)
    {
        // Same precondition as the combat variant: the argument must be a FighterCityController.
        FighterCityController sounds = _abstractFXSounds as FighterCityController;
        FXHitContainerCity container = Resources.Load<FXHitContainerCity>(this.soundsPath + this.citySoundsFolderName + this.citySoundsContainer);
        sounds.fxContainer = container;
    }
}
