/*
 * Sets an image's overrideSprite to the given sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFighterFinalBaseRank : MonoBehaviour
{

    public Image gladiatorTypeImage;

    public void SetSprite(Sprite sprite){
        gladiatorTypeImage.overrideSprite = sprite;
    }

}
