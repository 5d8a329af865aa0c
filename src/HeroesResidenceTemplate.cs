/*
 * Card for one hero in the heroes residence list, built from the HeroFigtherSO passed to
 * Initialize. Initialize picks an unlocked or a locked view. The unlocked view shows power, rank,
 * level, experience and health sliders, a level-up badge and a status taken from the fighter's
 * current task. The locked view compares the unlock cost with the player's resources and offers an
 * unlock or a get-it button. Clicking the card opens fighter details, a preview or a developer
 * window, depending on state, and unlocking either pays the cost directly or first buys the
 * missing resources with hard coins.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using Reborn.TaskManaging;

public class HeroesResidenceTemplate : MonoBehaviour
{
    public  Image fullBody;
    public  Image background;

    public  RebornText heroNameUnlock;
    public  RebornText heroNameLock;
    public  RebornButton button;

    public  GFFMultiResourceButton unlockButton;
    public  GFFMultiResourceButton getItButton;

    public GameObject stats;

    public GameObject heroResources;
    /// <summary>
    /// Images that get one of the lock materials while the hero is locked and have their material
    /// cleared when it is unlocked; see TogglelImages.
    /// </summary>
    public List<Image> disableImagesWhenLocked = new List<Image>();

    public GameObject info;
    public Image heroResourceIcon;
    public Text heroResourceTex;

    public Material lockMaterial;
    public Material lockWithResourcesMaterial;
    public Color resourceWhenYouHaveCapacity;
    public Color resourceWhenYouDontHaveCapacity;

    public Sprite healingSp;
    public Sprite restingSp;
    public Sprite trainingSp;
    public Text statusTxt;
    public Text powerTxt;
    public Image statusImg;
    public Slider expSlider;
    public Slider healthSlider;
    public GameObject levelUpBadge;

    public GameObject rank;
    public Text rankTxt;
    public Text level;

    public GameObject lockImage;

    public GameObject unlockGameObject;
    public GameObject lockGameObject;
    public GameObject comingSoon;

    public bool isDeveloperScene = false;
    public DeveloperMenu developerMenu;

    /// <summary>
    /// isUnlock caches hero.isUnlocked() from the last Initialize; canPreview is only ever cleared,
    /// when a locked hero is marked coming soon.
    /// </summary>
    bool isUnlock = false;
    bool canPreview = true;
    private HeroFigtherSO hero;

    /// <summary>
    /// The handler added here is removed in OnDisable, so each enable cycle holds one subscription.
    /// </summary>
    public void OnEnable()
    {
        this.button.OnClickEvent += OnClickHero;
    }

    public void OnDisable()
    {
        this.button.OnClickEvent -= OnClickHero;
    }

    /// <summary>
    /// Outside the developer scene, an unlocked hero opens the owned-fighter window and a
    /// previewable locked hero opens the preview window; a coming-soon hero gets only the tracking
    /// event.
    /// </summary>
    private void OnClickHero(GameObject _source)
    {
        if (!isDeveloperScene)
        {
            EventTracker.Instance.UIInteraction("View", "Hero Details", hero.name);
            if (isUnlock)
            {
                CityHud.Instance.FighterWindow.OpenWithOwnedFighter(hero.GetCityFighter());
            }
            else if (canPreview)
            {
                CityHud.Instance.previewGladiatorWindow.Open(hero);
            }
        }
        else
        {
            this.OnFighterDeveloperClicked();
        }
    }

    /// <summary>
    /// Must run before any click or unlock callback, since they all use the hero stored here. The
    /// background image is optional and skipped when unassigned.
    /// </summary>
    public void Initialize(HeroFigtherSO _hero)
    {
        hero = _hero;

        heroNameLock.text = RebornLocalization.Get( hero.GetName());

        fullBody.sprite = hero.GetFullBodySprite();

        if(background != null)
        {
            background.sprite = hero.GetBackgroundSprite();
        }

        isUnlock = hero.isUnlocked();
        
        if(isUnlock)
        {
            UnlockMode();
        }
        else
        {
            LockMode();
        }
    }

    /// <summary>
    /// In a developer scene only the unlock button is hidden; the rest of the card is left as it
    /// was.
    /// </summary>
    public void UnlockMode()
    {
        unlockButton.gameObject.SetActive(false);

        if (!isDeveloperScene)
        {
            info.SetActive(false);
            comingSoon.SetActive(false);
            TogglelImages(true);
            unlockGameObject.SetActive(true);
            lockGameObject.SetActive(false);
            lockImage.SetActive(false);

            heroNameUnlock.text = RebornLocalization.Get( hero.GetName());

            heroNameUnlock.gameObject.SetActive(true);
            heroNameLock.gameObject.SetActive(false);

            heroResources.SetActive(false);

            CityFighter fighter = hero.GetCityFighter();
            
            FighterStats fightStats = fighter.GladiatorStats;
            powerTxt.text =fightStats.GetPower().ToString();

            rank.SetActive(true);

            // Rank and level come back zero-based, hence the +1 on display: rank 0 with lvl 4
            // reads as rank "1" and "LVL 5".
            FighterData.LevelData levelData = FighterManager.Instance.GetLevelDataFromMetaLevel(fighter.Data.GetMetaLevel());

            rankTxt.text = (levelData.rank + 1).ToString();
            level.text = string.Format("{0} {1}", RebornLocalization.Get("LVL"), (levelData.lvl + 1).ToString());

            expSlider.value = fighter.Data.GetExpProgress();
            healthSlider.value = fighter.GetHealthProgress();

            // The badge shows when the fighter can level up or promote, but stays hidden while a
            // LEVELING_UP task is already running for it.
            bool isBadgeActive = fighter.Data.CanLevelUp() || fighter.Data.CanPromote();
            levelUpBadge.SetActive(isBadgeActive && !TaskManager<TaskTypes>.Instance.HasTaskType(fighter, TaskTypes.LEVELING_UP));

            Reborn.TaskManaging.Task<TaskTypes> task = fighter.GetCurrentTask();
            // Only HEALING and LEVELING_UP tasks change the status; any other task type leaves the
            // text and icon as they were, while no task at all means resting.
            if(task != null)
            {
                switch (task.type)
                {
                    case TaskTypes.HEALING:
                        statusTxt.text = RebornLocalization.Get("GLADIATOR_HEALING_STATUS");
                        statusTxt.ArabicFix();
                        statusImg.sprite = healingSp;
                        break;

                    case TaskTypes.LEVELING_UP:
                        statusTxt.text = RebornLocalization.Get( "TRAINING_LEVELING_UP");
                        statusTxt.ArabicFix();
                        statusImg.sprite = trainingSp;
                        break;
                }
            }
            else
            {
                statusTxt.text = RebornLocalization.Get("STATUS_RESTING");
                statusTxt.ArabicFix();
                statusImg.sprite = restingSp;
            }
        }
    }
    
    /// <summary>
    /// The affordability check reads only costToUnlockByResources[0], so the array needs at least
    /// one entry; further entries go to the buttons but do not decide which button shows.
    /// </summary>
    public void LockMode()
    {
        if (!isDeveloperScene)
        {
            info.SetActive(true);
            lockGameObject.SetActive(true);
            unlockGameObject.SetActive(false);

            rank.SetActive(false);
            heroNameLock.text = RebornLocalization.Get(hero.GetName());

            heroNameLock.gameObject.SetActive(true);
            heroNameUnlock.gameObject.SetActive(false);

            comingSoon.gameObject.SetActive(false);

            stats.SetActive(false);

            // Both buttons share OnHeroUnlock as their callback and differ only in label key;
            // which one is visible is decided just below.
            unlockButton.Initialize(hero.costToUnlockByResources, 0.0f, OnHeroUnlock, "UNLOCK_HERO");
            getItButton.Initialize(hero.costToUnlockByResources, 0.0f, OnHeroUnlock, "GET_HERO_NOW");

            ResourceTypes type = hero.costToUnlockByResources[0].type;
            
            // Example: with a cost of 100 and 120 owned, the unlock button shows and the images
            // get lockWithResourcesMaterial. With 80 owned, the get-it button shows, the images
            // get lockMaterial and the counter reads "80/100" in the lacking-capacity colour.
            if(GFFResourcesManager.Instance.GetResource(type) >= hero.costToUnlockByResources[0].quantity)
            {
                unlockButton.gameObject.SetActive(true);
                getItButton.gameObject.SetActive(false);
                lockImage.SetActive(true);
                heroResourceTex.color = resourceWhenYouHaveCapacity;
                TogglelImages(false, false);
            }
            else
            {
                unlockButton.gameObject.SetActive(false);
                getItButton.gameObject.SetActive(true);
                heroResourceTex.color = resourceWhenYouDontHaveCapacity;
                lockImage.SetActive(true);
                TogglelImages(false, true);
            }

            // Coming soon overrides the choice above: both buttons are hidden and clicking the
            // card no longer opens the preview.
            if (hero.comingSoon)
            {
                this.unlockButton.gameObject.SetActive(false);
                this.getItButton.gameObject.SetActive(false);
                this.comingSoon.gameObject.SetActive(true);
                this.canPreview = false;
            }

            heroResources.SetActive(true);
            
            heroResourceIcon.sprite = GFFResourcesManager.Instance.GetResourceIcon(type).sprite;
            heroResourceTex.text = string.Format("{0}/{1}",GFFResourcesManager.Instance.GetResource(type),hero.costToUnlockByResources[0].quantity);
        }
        else
        {
            // In a developer scene the unlock button is set up through InitializeAsFree with the
            // same OnHeroUnlock callback.
            unlockButton.InitializeAsFree(OnHeroUnlock, "Hero Unlock");
        }
    }

    /// <summary>
    /// On success the hero is unlocked first; outside developer scenes the cost is then subtracted
    /// and tracked, while in a developer scene the developer fighter window opens. On failure the
    /// shortfall is computed and offered for hard coins, continuing in OnHardCoinWindowClick.
    /// </summary>
    void OnHeroUnlock(bool _succed)
    {
        if (_succed)
        {
            hero.Unlock();

            if(!isDeveloperScene)
            {
                GFFResourcesManager.Instance.TrySubstract(hero.costToUnlockByResources);
                EventTracker.Instance.RemoveResources(hero.costToUnlockByResources, EventTracker.ResourcesEventsTypes.Hero, hero.GetName());
            }
            else
            {
                OnFighterDeveloperClicked();
            }

        }
        else
        {
            GFFResourcesCollection[] resourceCollection = hero.costToUnlockByResources;

            ResourcesCollection<ResourceTypes>[] missingResources = GFFResourcesManager.Instance.GetResourcesDiff(resourceCollection);

            GFFBuyHardWindow.Instance.Open("BUY_RESOURCES_SIMPLE_MESSAGE", OnHardCoinWindowClick, null, missingResources);
        }
    }

    /// <summary>
    /// After a successful hard-coin purchase, the full unlock cost is subtracted and tracked, and
    /// the hard coins spent are read from the buy window's button and tracked separately. The hero
    /// is unlocked only after that; nothing happens when the purchase fails.
    /// </summary>
    private void OnHardCoinWindowClick(bool _succeded)
    {
        if (_succeded)
        {
            GFFResourcesManager.Instance.TrySubstract(hero.costToUnlockByResources);
            EventTracker.Instance.RemoveResources(hero.costToUnlockByResources, EventTracker.ResourcesEventsTypes.Hero, hero.GetName());
            int totalHards = GFFBuyHardWindow.Instance.hardButton.TotalHardCost;
            EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, totalHards, EventTracker.ResourcesEventsTypes.Hero, hero.GetName());
            hero.Unlock();
        }
    }

    /// <summary>
    /// Searches game data for a HERO entry whose name matches the hero's; with several matches the
    /// last one wins, and with none no window opens.
    /// </summary>
    private void OnFighterDeveloperClicked()
    {
        FighterData fighterdata = null;

        for (int i = 0; i < GameFSM.gameData.fighters.Count; i++)
        {
            if (GameFSM.gameData.fighters[i].type == FighterTypes.HERO && GameFSM.gameData.fighters[i].name == hero.GetName())
            {
                fighterdata = GameFSM.gameData.fighters[i];
            }
        }

        if (fighterdata != null)
        {
            developerMenu.fighterDeveloperWindow.Open(fighterdata, developerMenu);
        }

    }

    /// <summary>
    /// true clears each image's material to the default; false applies lockMaterial, or
    /// lockWithResourcesMaterial when _lockMaterial is false.
    /// </summary>
    public void TogglelImages(bool _toggle, bool _lockMaterial = true)
    {
        for (int i = 0; i < disableImagesWhenLocked.Count; i++)
        {
            Image image = disableImagesWhenLocked[i];
            if (_toggle)
            {
                image.material = null;
            }
            else
            {
                if(_lockMaterial)
                {
                    image.material = lockMaterial;
                }
                else
                {
                    image.material = lockWithResourcesMaterial;
                }
            }
        }
    }

    /// <summary>
    /// Unloads the sprites shown on this card; HeroesResidenceWindow calls this before closing or
    /// destroying its cards.
    /// </summary>
    public  void Close()
    {
        if (background != null)
        {
           Resources.UnloadAsset(background.sprite);
        }

        Resources.UnloadAsset(fullBody.sprite);
    }
}
