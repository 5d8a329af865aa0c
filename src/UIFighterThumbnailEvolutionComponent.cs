/*
 * Fills an evolution preview with rank and level texts and a picture. The picture is either a
 * snapshot of a fighter whose armor part is raised to a set level, or a hero's full-body image.
 * ConfigureComponent sets the texts and starts the asynchronous snapshot. ConfigureHero only looks
 * up and shows the hero sprite and leaves metaLevel unused.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class UIFighterThumbnailEvolutionComponent : MonoBehaviour {

    public Text LevelText;
    public Text RankText;
    public Thumbnail FighterThumbnail;
    public Image heroThumbnail;
    public int fighteLevelPoseIndex;

    /**
     * Configure all widgets component such as level, rank, thumbanils
     */
    public void ConfigureComponent(int metaLevel, FighterData fighter)
    {
        SetRankAndLevel(metaLevel);
        CreateFightersAndFillThumbnails(fighter);
    }

    public void ConfigureHero(int metaLevel, FighterData fighter){
        CreateHeroThumbnail(fighter);
    }

    public void Close(){
        
    }

    #region Protected methods

    protected void SetRankAndLevel(int metaLevel){
        if (this.RankText != null)
        {
            // Rank and level in the level data are zero-based, so rank 0 shows as the localized
            // rank label, a space, then "1".
            RankText.text = RebornLocalization.Get("_RANK") + " " + (FighterManager.Instance.GetLevelDataFromMetaLevel(metaLevel).rank + 1).ToString();
            RankText.ArabicFix();
        }
        if (this.LevelText != null)
        {
            LevelText.text = RebornLocalization.Get("_LEVEL") + " " + (FighterManager.Instance.GetLevelDataFromMetaLevel(metaLevel).lvl + 1).ToString();
            LevelText.ArabicFix();
        }
    }

    /**
     * This methos go several levels forward to show off the evolution of this specific fighter
     * based on a UnlockiTyps.ArmorPart
     */ 
    protected void CreateFightersAndFillThumbnails(FighterData fighter){
        var fighterCopy = fighter.CreateCopy();
        // The copy's ArmorPart unlock is set by fighteLevelPoseIndex before instantiation, so the
        // snapshot shows that evolution stage.
        fighterCopy.AddOrUpgradeUnlock(UnlockTypes.ArmorPart,fighteLevelPoseIndex); 
        // With id "abc" and index 3, the snapshot id is "abc3Thumbnail" and the config id is
        // "GLADIATOR_EVOLUTION_STATE3".
        string id = fighter.id + fighteLevelPoseIndex.ToString() + "Thumbnail";
        string thumbnailConfigId = "GLADIATOR_EVOLUTION_STATE" + fighteLevelPoseIndex;
        FighterManager.Instance.InstantiateAsyncFighter(id, fighterCopy, true, false, 
            (GameObject _fighter, FighterData _fighterData ) => {
                FighterThumbnail.TakeSnapshot(id, _fighter, thumbnailConfigId);
            } , null, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY);
    }
    protected void CreateHeroThumbnail(FighterData fighter){
        List<HeroFigtherSO>heroes=FighterManager.Instance.heroesUnlocks.heroes;
        for(int i=0;i<heroes.Count;i++){
            // Heroes are matched by name and the first match wins. With no match, the image and
            // text stay as they were.
            if(heroes[i].GetFighterData().name==fighter.name){
                Sprite sprite = Resources.Load<Sprite>(heroes[i].fullBodyPath);
                heroThumbnail.sprite=sprite;
                if (this.RankText != null)
                {
                    RankText.text = RebornLocalization.Get(fighter.name);
                    RankText.ArabicFix();
                }                
                break;
            }
        }
    }
    # endregion
}
