/*
 * Takes its sprite and title key from the hero's first unlock cost resource, which must exist; a
 * resource type X gives the key "_X".
 */
using UnityEngine;

public class HeroesTokensTooltipButton : GeneralTitleAndDescriptionTooltipButton
{
    public Sprite tokenSprite;

    private HeroFigtherSO hero;

    public void Initialize(HeroFigtherSO _hero)
    {
        hero = _hero;
        tokenSprite = GFFResourcesManager.Instance.GetResourceIcon(hero.costToUnlockByResources[0].type).sprite;
        titleKey = "_" + hero.costToUnlockByResources[0].type.ToString();
    } 
}
