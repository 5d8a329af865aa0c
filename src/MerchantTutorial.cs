/*
 * Guides the player through opening a merchant chest with wood tokens, and it runs only when the
 * player already holds a challenge or multiplayer wood token. Init picks which token kind drives
 * the lesson and starts it; if neither is held, it switches off the merchant's collider instead.
 * UpdateStages then walks stages 0 to 6: a camera pan with an unlock effect, a dialog, an arrow on
 * the merchant, an arrow on its special button, a token grant with an arrow on the matching chest,
 * an arrow on the preview's buy button, and finally restoring both close buttons. Each event
 * handler unsubscribes itself before moving the tutorial on, so it acts once.
 */
using UnityEngine;

public class MerchantTutorial : CityTutorial
{
    /// <summary>
    /// Particle prefab that is cloned at the merchant's position when its locked decoration is
    /// removed in stage 0.
    /// </summary>
    public GameObject removeTordoParticles;
    public int numberOfTokensToAdd;
    /// <summary>
    /// Set once in Init. Challenge wood wins over multiplayer wood when both are held, and the
    /// choice picks chest column 0 or 1 in stage 4.
    /// </summary>
    ResourceTypes tokenAvailable;
    Merchant merchant;
    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);
        if (!consumed)
        {
            merchant = FindObjectOfType<Merchant>();
            if (merchant != null)
            {
                merchant.ToggleObjectsToEnableWhenLocked(true);

                int multiplayerToken = GFFResourcesManager.Instance.GetResource(ResourceTypes.TOKEN_MULTIPLAYER_WOOD);
                int challengeToken = GFFResourcesManager.Instance.GetResource(ResourceTypes.TOKEN_CHALLENGE_WOOD);

                if(challengeToken > 0 || multiplayerToken > 0)
                {
                    if (challengeToken > 0)
                    {
                        tokenAvailable = ResourceTypes.TOKEN_CHALLENGE_WOOD;
                    }
                    else
                    {
                        tokenAvailable = ResourceTypes.TOKEN_MULTIPLAYER_WOOD;
                    }
                    StartTutorial();
                }
                else
                {
                    // With no token to spend, the merchant can't be selected at all, because its
                    // collider is switched off.
                    merchant.GetComponent<Collider>().enabled = false;
                }
            }
        }
    }

    protected override void UpdateStages()
    {
        switch(CurrentStage)
        {
            case 0: {
                float cameraSpeed = 1f;
                CameraBehaviour.Instance.GoTo(merchant.gameObject.transform.position,.2f, true, cameraSpeed);
                // cameraSpeed also serves as the coroutine's delay, so with speed 1 the unlock
                // fires 1.15 seconds later. Resume moves on to stage 1 without waiting for it.
                GameFSM.Instance.StartCoroutine(RemoveTordo(cameraSpeed));
                Resume();
                break;
            }
            case 1:
                ShowDialog(0);
                break;
            case 2:
                GameFSM.tutorialHelper.ShowArrow3D(merchant.gameObject, this, 2f, true, false);
                merchant.onSelectBuilding += OnSelectedBuildingHandler;
                break;
            case 3:
                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton);
                // The merchant window's close button stays disabled until stage 6, so the window
                // can't be closed during the lesson.
                CityHud.Instance.merchantWindow.closeButton.interactable = false;
                CityHud.Instance.buildingSelectedButtons.specialButton.OnClickEvent += OnClickSpecialButton;
                break;
            case 4:
                GFFResourcesCollection[] costToPurchase = new GFFResourcesCollection[1];
                if (tokenAvailable == ResourceTypes.TOKEN_CHALLENGE_WOOD)
                {
                    AddNeededResources(new GFFResourcesCollection(ResourceTypes.TOKEN_CHALLENGE_WOOD, numberOfTokensToAdd));
                    // Example: with numberOfTokensToAdd 2 and a chest costing 5 tokens,
                    // AddNeededResources is called with 2 and then with 5 challenge tokens.
                    // GetChestCost must return at least one entry, because only index 0 is read.
                    costToPurchase = CityHud.Instance.merchantWindow.chestColumns[0].chestButtons[0].chestRewardGenerator.GetChestCost();
                    AddNeededResources(new GFFResourcesCollection(ResourceTypes.TOKEN_CHALLENGE_WOOD, costToPurchase[0].quantity));
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.merchantWindow.chestColumns[0].chestButtons[0].chestButton, this);
                }
                else
                {
                    AddNeededResources(new GFFResourcesCollection(ResourceTypes.TOKEN_MULTIPLAYER_WOOD, numberOfTokensToAdd));
                    costToPurchase = CityHud.Instance.merchantWindow.chestColumns[1].chestButtons[0].chestRewardGenerator.GetChestCost();
                    AddNeededResources(new GFFResourcesCollection(ResourceTypes.TOKEN_MULTIPLAYER_WOOD, costToPurchase[0].quantity));
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.merchantWindow.chestColumns[1].chestButtons[0].chestButton, this);
                }
                break;
            case 5:
                CityHud.Instance.merchantPreviewWindow.closeButton.interactable = false;
                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.merchantPreviewWindow.buyButton.buyButton, this, 75f);
                break;
            case 6:
                CityHud.Instance.merchantWindow.closeButton.interactable = true;
                CityHud.Instance.merchantPreviewWindow.closeButton.interactable = true;
                EndTutorialModule();
                break;
        }
    }

    public void OnSelectedBuildingHandler(Building _source, bool _isSeleceted)
    {
        merchant.onSelectBuilding -= OnSelectedBuildingHandler;
        GameFSM.tutorialHelper.EndArrowAndResume(this);
    }

    public void OnClickSpecialButton(GameObject _source)
    {
        CityHud.Instance.buildingSelectedButtons.specialButton.OnClickEvent -= OnClickSpecialButton;
        // Stage 4 reads the merchant window's chest buttons only after the end of the frame in
        // which the click was handled.
        GameFSM.Instance.StartCoroutine(WaitToOpenWindow());        
    }

    public System.Collections.IEnumerator WaitToOpenWindow()
    {
        yield return new WaitForEndOfFrame();
        GoToStage(4);
    }

    /// <summary>
    /// Undoes the toggle made in Init, plays the merchant's animation, and spawns a fresh particle
    /// instance that is activated at the merchant's position.
    /// </summary>
    System.Collections.IEnumerator RemoveTordo(float _delay)
    {
        yield return new WaitForSeconds(_delay + 0.15f);
        merchant.ToggleObjectsToEnableWhenLocked(false);
        merchant.TordoAnimation();
        var newParticles = Instantiate(removeTordoParticles);
        newParticles.transform.position = merchant.transform.position;
        newParticles.gameObject.SetActive(true);
    }
}
