/*
 * Shows a fighter's thumbnail, either from the cache or from a new snapshot. If saved data says
 * the cached image is current, the texture is read from the recorded cache slot. Otherwise the
 * fighter is instantiated asynchronously, snapshotted with the "COMBAT" config, and the texture is
 * stored in a cache slot whose index is recorded in the user's save data. If a slot turns out to
 * be empty, the entry is marked outdated and the method calls itself again.
 */
using UnityEngine;

public class FighterThumbnailsDrawerHelper
{
    const string THUMBNAIL_CONFIG_ID = "COMBAT";

    public static void DrawThumbnail(Thumbnail _thumbnail, FighterData _fighterData, string _asyncRequestId)
    {
        UserLocalData userLocalData = GameFSM.userSaveGame;

        if (userLocalData.IsCachedThumbnailOutdated(_fighterData))
        {
            // A request under the same id is already in flight, so this call returns without
            // drawing anything.
            if (FighterManager.Instance.IsRequesting(_asyncRequestId))
                return;

            FighterManager.Instance.InstantiateAsyncFighter(
                _asyncRequestId, _fighterData, true, false,
                (GameObject arg1, FighterData arg2) =>
                { FighterInstantiatedForThumbnail(_thumbnail, arg1, arg2);},
                null, new FIGHTER_PREFABS[]
                {
                    FIGHTER_PREFABS.VISUAL,
                    FIGHTER_PREFABS.CITY
                });

        }
        else
        {
            ThumbnailsCache thumbCache = ThumbnailManager.Instance.CacheSystem;

            int slotIndex = userLocalData.GetThumbnailCacheSlotIndex(_fighterData);
            Texture outThumbnail = null;
            bool _isSetted = thumbCache.GetCachedThumbnail(slotIndex, 0, 0, out outThumbnail);

            //If is an empty thumbnail, generate another again
            if (_isSetted)
            {
                _thumbnail.SetTexture(outThumbnail);
                _thumbnail.SetCacheSlotIndex(slotIndex);
            }
            else
            {
                // The recursive call then relies on IsCachedThumbnailOutdated reporting true, so
                // that it takes the instantiation branch.
                userLocalData.OutdateFighterThumbnail(_fighterData);
                DrawThumbnail(_thumbnail, _fighterData, _asyncRequestId);
            }
        }
    }

    static void FighterInstantiatedForThumbnail(Thumbnail _thumbnail, GameObject _fighter, FighterData _fighterData)
    {
        UserLocalData userLocalData = GameFSM.userSaveGame;


        // Waits the configured number of frames before rendering. A zero frame size makes
        // Thumbnail measure its own rect, and the shared render option is not used.
        _thumbnail.TakeSnapshot(_fighterData.id, _fighter, FighterThumbnailsDrawerHelper.THUMBNAIL_CONFIG_ID, true,
                                Vector2.zero, false, /*Default parameters*/
                                (Texture _thumbnailTexture) =>
                                {
                                    ThumbnailsCache thumbCache = ThumbnailManager.Instance.CacheSystem;

                                    // An already assigned slot is reused. Otherwise a free slot is
                                    // requested. If none is free, the texture is still shown by
                                    // Thumbnail but is not cached or recorded.
                                    int newSlotIndex = -1;
                                    bool hasFreeSlot = true;

                                    if (!userLocalData.HasThumbnailCacheSlotAssigned(_fighterData))
                                    {
                                        hasFreeSlot = thumbCache.GetFreeSlot(out newSlotIndex);
                                    }
                                    else
                                    {
                                        newSlotIndex = userLocalData.GetThumbnailCacheSlotIndex(_fighterData);
                                    }

                                    if (hasFreeSlot)
                                    {
                                        thumbCache.CacheThumbnailInSlot(_thumbnailTexture, newSlotIndex);

                                        userLocalData.SetNewThumbnailCacheSlotIndex(newSlotIndex, _fighterData);
                                        _thumbnail.SetCacheSlotIndex(newSlotIndex);
                                    }
                                });
    }

}
