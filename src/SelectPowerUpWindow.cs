/*
 * Runs the power-up selection window for a round. Open builds one PowerUpInfo card per definition
 * from a template, hides the combat button, shows the hard-coin balance and starts a staggered
 * appear animation. Close destroys the cards and removes the button subscriptions. A purchase
 * applies the power-up through the manager, refreshes every card and the coin bar, raises
 * OnPowerUpPurchase and reveals the combat button, whose click raises OnCombatButtonClicked.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static CombatPowerUpManager;

public class SelectPowerUpWindow : MonoBehaviour
{
    public event Action<CombatPowerUpManager.PowerUpDefinition> OnPowerUpPurchase;
    public event Action OnCombatButtonClicked;

    public PowerUpInfo powerUpInfoTemplate;

    public RebornButton toCombatButton;
    public GameObject swords;

    public AudioClip animationEndSound;

    public GFFResourcesBar hardCoins;
    public RebornButton openShopButton;

    private CombatPowerUpManager.PowerUpDefinition[] powerUps;
    private CombatPowerUpManager powerUpsManager;
    private int roundIndex;

    private List<PowerUpInfo> powerUpInfoCopies = new List<PowerUpInfo>();

    /// <summary>
    /// The window stays hidden until Open is called.
    /// </summary>
    private void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Open(CombatPowerUpManager _combatPowerUpsManager, int _roundIndex)
    {
        gameObject.SetActive(true);
        roundIndex = _roundIndex;
        powerUpsManager = _combatPowerUpsManager;
        powerUps = _combatPowerUpsManager.GetPowerUps();

        // These subscriptions are paired with the removals in Close, so Open and Close must
        // alternate to avoid duplicate handlers.
        toCombatButton.OnClickEvent += ToCombatButton_OnClickEvent;
        openShopButton.OnClickEvent += OpenShopButton_OnClickEvent;

        // The template is active only while cloning, so the copies start active, and it is hidden
        // again so it never shows as a card.
        powerUpInfoTemplate.gameObject.SetActive(true);
        for (int i = 0; i < powerUps.Length; i++)
        {
            PowerUpInfo powerUpInfo = Instantiate<PowerUpInfo>(powerUpInfoTemplate);
            // Passing false keeps the template's local layout values under the shared parent.
            powerUpInfo.transform.SetParent(powerUpInfoTemplate.transform.parent, false);

            PowerUpDefinition curPowerUp = powerUps[i];

            powerUpInfo.Initialize(_roundIndex, powerUpsManager, curPowerUp, BuyPowerupCallback);

            CanvasGroup cg = powerUpInfo.GetComponent<CanvasGroup>();
            // Each card starts invisible until the appear coroutine fades it in.
            cg.alpha = 0f;

            powerUpInfoCopies.Add(powerUpInfo);
        }
        powerUpInfoTemplate.gameObject.SetActive(false);

        // The combat button stays hidden until the first purchase.
        ToggleCombatButton(false);

        hardCoins.ManualUpdate(GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN, true), true);

        StartCoroutine(PowerUpAppearAnimation());
    }

    private void OpenShopButton_OnClickEvent(GameObject _source)
    {
        ShopManager.Instance.OpenShopWindows(ShopOpenModes.REGULAR, "SelectPowerUpWindow", null, null);
    }

    public void Close()
    {
        gameObject.SetActive(false);

        for (int i = 0; i < powerUpInfoCopies.Count; i++)
        {
            Destroy(powerUpInfoCopies[i].gameObject);
        }
        powerUpInfoCopies.Clear();

        toCombatButton.OnClickEvent -= ToCombatButton_OnClickEvent;
        openShopButton.OnClickEvent -= OpenShopButton_OnClickEvent;
    }

    private IEnumerator PowerUpAppearAnimation()
    {
        // Waiting here starts the tweens after the frame in which the cards were created.
        yield return new WaitForEndOfFrame();

        for (int i = 0; i < powerUpInfoCopies.Count; i++)
        {
            powerUpInfoCopies[i].gameObject.SetActive(true);
            // From() moves each card from local Y -200 up to its current Y over 0.35 s. With i *
            // 0.15 s delays, card 0 starts at 0 s and card 2 at 0.3 s, and each card plays the
            // sound when it arrives.
            powerUpInfoCopies[i].GetComponent<RectTransform>().DOLocalMoveY(-200f, 0.35f)
                .From().SetEase(Ease.InCubic).SetDelay(i * 0.15f).OnComplete(() =>
                {
                    SoundManager.Instance.Play2DSound(animationEndSound);
                });

            CanvasGroup cg = powerUpInfoCopies[i].GetComponent<CanvasGroup>();
            // The fade runs 0.3 s behind the movement: card 1 fades in from 0.45 s to 0.75 s.
            cg.DOFade(1, 0.3f).SetDelay(0.3f + i * 0.15f);
        }
    }

    private void BuyPowerupCallback(CombatPowerUpManager.PowerUpDefinition _powerUp)
    {
        // The power-up is applied before the refresh, so every card checks availability and price
        // against the updated state.
        powerUpsManager.ApplyPowerUp(roundIndex, _powerUp);

        for (int i = 0; i < powerUpInfoCopies.Count; i++)
        {
            powerUpInfoCopies[i].Refresh();
        }

        hardCoins.ManualUpdate(GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN, true), false);

        if(OnPowerUpPurchase != null)
        {
            OnPowerUpPurchase(_powerUp);
        }

        // The combat button appears after any purchase, whether free or paid.
        ToggleCombatButton(true);
    }

    private void ToggleCombatButton(bool _toggle)
    {
        toCombatButton.gameObject.SetActive(_toggle);
        swords.gameObject.SetActive(_toggle);
    }

    private void ToCombatButton_OnClickEvent(GameObject _source)
    {
        if(OnCombatButtonClicked != null)
        {
            OnCombatButtonClicked();
        }
    }
}
