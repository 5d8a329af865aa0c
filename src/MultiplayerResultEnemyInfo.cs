/*
 * Shows one opposing fighter in a match result row: class icon plus a thumbnail snapshot of an
 * asynchronously instantiated fighter model.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerResultEnemyInfo : MonoBehaviour
{
    public Image classIcon;

    public Thumbnail thumbnail;

    public GameObject thumbnailBackground;

    public GameObject lockedState;

    public FighterData Fighter { get; private set; }

    private string asyncIdDetail = null;

    /// <summary>
    /// Shows the slot, then requests the fighter model unless a request with the same async id is
    /// already running. When the model arrives it is destroyed if this slot was destroyed or is
    /// inactive; otherwise its Animator is enabled and a "COMBAT" snapshot is taken.
    /// </summary>
    public virtual void Initialize(FighterData _fighter, Dictionary<StatType, float> _statBonus, string _asyncIdDetail = null)
    {
        Fighter = _fighter;
        asyncIdDetail = _asyncIdDetail;
        Toggle(true);

        classIcon.sprite = FighterManager.Instance.GetClassSprite(_fighter.type);

        var _asyncId = GetAsyncId();
        if (!FighterManager.Instance.IsRequesting(_asyncId))
        {
            FighterManager.Instance.InstantiateAsyncFighter(_asyncId, Fighter, true, false,
                (go, data) =>
                {
                    if (this == null)
                    {
                        Destroy(go);
                        return;
                    }

                    if (gameObject.activeSelf)
                    {
                        Animator anim = go.GetComponent<Animator>();
                        anim.enabled = true;
                        thumbnail.TakeSnapshot(Fighter.id, go, "COMBAT", true);
                    }
                    else
                    {
                        Destroy(go);
                    }
                },
                _statBonus, new FIGHTER_PREFABS[] { FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY });
        }
    }

    /// <summary>
    /// false shows only the locked state; true shows icon, thumbnail and background and hides the
    /// locked state.
    /// </summary>
    public void Toggle(bool _toggle)
    {
        lockedState.gameObject.SetActive(!_toggle);
        classIcon.gameObject.SetActive(_toggle);
        thumbnail.gameObject.SetActive(_toggle);
        thumbnailBackground.SetActive(_toggle);
    }

    /// <summary>
    /// Hides everything first via Toggle(false), then sets only the background.
    /// </summary>
    public void ToggleBackground(bool _toggle)
    {
        Toggle(false);
        thumbnailBackground.gameObject.SetActive(_toggle);
    }

    public void Close()
    {
        thumbnail.DestroyThumbnail();
    }

    /// <summary>
    /// Id built from fighter id and runtime type name, plus the detail when given. For example, id
    /// "f7" with detail "d" gives "f7_MultiplayerResultEnemyInfo_d", so the same fighter in
    /// different matches gets distinct ids.
    /// </summary>
    private string GetAsyncId()
    {
        if (string.IsNullOrEmpty(asyncIdDetail))
        {
            return string.Format("{0}_{1}", Fighter.id, GetType().ToString());
        }

        return $"{Fighter.id}_{GetType().ToString()}_{asyncIdDetail}";
    }
}
