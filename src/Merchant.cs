/*
 * Switches merchant scene objects between locked and unlocked states and plays the tordo unlock
 * animation.
 */
using UnityEngine;

public class Merchant : Building
{

#region Tordo objects on Scene
    public string[] objectsToEnableWhenLocked;
    public string[] objectsToDisableWhenLocked;
    public string tordoName;
	public string tordoAnimationName;
	
	private GameObject tordoGameObject;
#endregion

    [SerializeField] 
    private MerchantFreeChestVIPController freeVIPChest;

    /// <summary>
    /// With _toggle true, enable-list objects are shown and disable-list objects hidden; false does
    /// the reverse. Names not found under meshTransform are skipped, and the tordo object is cached
    /// here when found.
    /// </summary>
    public void ToggleObjectsToEnableWhenLocked(bool _toggle)
    {
        for (int i = 0; i < objectsToEnableWhenLocked.Length; i++)
        {
            string bufferObj = objectsToEnableWhenLocked[i];
            Transform transToActivate = meshTransform.Find(bufferObj);

            if (transToActivate != null)
            {
				if (bufferObj == tordoName)
					tordoGameObject = transToActivate.gameObject;
				
                transToActivate.gameObject.SetActive(_toggle);
            }
        }
        for (int i = 0; i < objectsToDisableWhenLocked.Length; i++)
        {
            string bufferObj = objectsToDisableWhenLocked[i];
            Transform transToDisable = meshTransform.Find(bufferObj);

            if (transToDisable != null)
            {
                transToDisable.gameObject.SetActive(!_toggle);
            }
        }
    }
	
	public void TordoAnimation()
	{		
		// Does nothing until ToggleObjectsToEnableWhenLocked has found and cached the tordo
		// object.
		if (tordoGameObject != null) {
			tordoGameObject.SetActive(true);
			tordoGameObject.GetComponent<Animation>().Play(tordoAnimationName);	
			SoundManager.Instance.Play2DSound(unlockBuildingSound, SoundManager.SoundMangerAudiomixers.Buildings);
		}
	}
			
}
