/*
 * Message entry that carries a gift: the body decodes to concrete gifts plus a chest reward, and a
 * chest thumbnail is rendered asynchronously from the message's chest model path. The open button
 * is usable only while the action is not yet performed. Pressing it consumes the message on the
 * server, and only on success does it build the combined rewards, open the pending gifts window
 * and mark the message performed. Showing and hiding also toggle the separator, the open button
 * and the description object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OnlineMessageGift : OnlineMessageAbstract
{
    public RebornButton openGiftButton;
    public Image separator;
    public Thumbnail chestThumbnail;
    public GameObject chestGameObject;
    public GameObject descriptionLabelGameObject;
    public ChestRewardGenerator chestRewardGenerator;

    protected List<GiftManager.Gift> giftList;

    bool isSetup = false;

    /// <summary>
    /// After the first Initialize, re-enabling the entry renders the thumbnail again if it has no
    /// image set.
    /// </summary>
    private void OnEnable()
    {
        if (isSetup)
        {
            // Force image update to prevent sometimes invisibility of image
            if (chestThumbnail != null && !chestThumbnail.isSetted)
            {
                RefreshChestImage();
            }
        }
    }

    public override void Initialize(OnlineMessage _onlineMessage)
    {
        base.Initialize(_onlineMessage);

        openGiftButton.OnClickEvent += OnClikOpenGiftButton;
        openGiftButton.interactable = !_onlineMessage.actionPerformed;

        // Collapses the entry 0.2 s after setup through Unity's name-based Invoke.
        Invoke("HideMessage", 0.2f);

        chestGameObject.SetActive(true);

        RefreshChestImage();

        isSetup = true;
    }

    public override void OnClose()
    {
        base.OnClose();
        chestThumbnail.DestroyThumbnail();
    }

    public override void OnDestroy()
    {
        openGiftButton.OnClickEvent -= OnClikOpenGiftButton;
    }

    private void OnClikOpenGiftButton(GameObject _source)
    {
        // Pushes the next allowed click 0.75 s ahead before the server round trip; on success it
        // is pushed again, to 0.5 s after that moment.
        GFFUIFloat.NextClick = Time.unscaledTime + 0.75f;
        try
        {
            GFFOnlineManager.Instance.ConsumeMessage(onlineMessage.id, (bool success) =>
            {
                if (success)
                {
                    OnlineGiftMessageSO.GiftContent giftContent = GFFSerializator<OnlineGiftMessageSO.GiftContent>.Deserialize(onlineMessage.body, TypeNameHandling.None);

                    // The gifts and the chest loot are merged into this fresh registry, which also
                    // takes the chest path and the localized title for the rewards window.
                    RewardsRegistry gifts = new RewardsRegistry();
                    RewardsRegistry giftRegistry = GiftManager.Instance.CreateGiftRegistry(titleLabel.text, giftContent.concreteGifts.ToArray());
                    RewardsRegistry loot = chestRewardGenerator.GenerateReward(giftContent.chestReward, GameFSM.gameData.GetFightersTweakedMetalevel(),"",false,true);

                    //Merge both lists
                    gifts.Merge(giftRegistry);
                    gifts.Merge(loot);
                    gifts.chestPath = giftContent.chestModelPath;
                    gifts.msg = RebornLocalization.Get(onlineMessage.titleKey);

                    GFFUIFloat.NextClick = Time.unscaledTime + 0.5f;// Give the time to resolve double click bug
                    CityHud.Instance.OpenPendingGiftsRewardsWindow(gifts);

                    // Marking the message performed after the window opens also disables the open
                    // button, through the override below.
                    PerformAction();
                }
                else
                {
                    ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("GENERAL_CONNECTION_ERROR"));
                }
            });
        }
        catch (Exception)
        {
        }
    }

    public override void PerformAction()
    {
        base.PerformAction();
        openGiftButton.interactable = !onlineMessage.actionPerformed;
    }

    public override void ShowMessage()
    {
        base.ShowMessage();

        separator.gameObject.SetActive(true);
        openGiftButton.gameObject.SetActive(true);

        descriptionLabelGameObject.SetActive(true);
    }

    public override void HideMessage()
    {
        base.HideMessage();

        separator.gameObject.SetActive(false);
        openGiftButton.gameObject.SetActive(false);
        descriptionLabelGameObject.SetActive(false);
    }

    private void RefreshChestImage()
    {
        // Nothing is rendered without a message, a non-empty chest path and a thumbnail.
        if (onlineMessage != null && !String.IsNullOrEmpty(onlineMessage.chestModelPath) && chestThumbnail != null)
        {
            StartCoroutine(CityHud.Instance.merchantWindow.CreateChestAsync(onlineMessage.chestModelPath, (chest) =>
            {
                // The callback may run after this entry has been destroyed or deactivated; in
                // either case the created chest object is destroyed instead of snapshotted.
                if (this == null)
                {
                    Destroy(chest);
                    return;
                }
                if (!gameObject.activeSelf)
                {
                    Destroy(chest);
                    return;
                }
                chestThumbnail.TakeSnapshot(chest.name, chest);
            }));
        }
    }

}
