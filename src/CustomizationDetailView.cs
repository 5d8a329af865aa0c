using UnityEngine;
using UnityEngine.UI;

public class CustomizationDetailView : MonoBehaviour
{

    /// <summary>
    /// Distance in front of the renderer anchor where the head is placed in head mode.
    /// </summary>
    private const float FORWARD_OFFSET_FOR_HEAD = 7f;
    /// <summary>
    /// Lowers that point a little so the head sits slightly below the anchor height.
    /// </summary>
    private const float VERTICAL_OFFSET_FOR_HEAD = 0.25f;
    [SerializeField] RenderTextureImage m_fighterImg;
    CustomizationWindow m_parent;
    RenderTexture m_backup;
    bool m_headMode;
    FighterData m_currentFighter;
    Vector3 m_fighterOriginalPosition = Vector3.zero;

    public bool IsBusy { get { return m_fighterImg.IsBusy; } }

    /// <summary>
    /// A parent window where everything is related.
    /// </summary>
    public void ActiveModule(CustomizationWindow parent, bool active)
    {
        m_parent = parent;
        // Needs m_parent, so the parent is assigned first.
        ShowGladiator();
        gameObject.SetActive(active);
    }

    public void ShowGladiator(bool overrideRotation = false, float targetRotation = 0.0f, float x = 0.0f, float y = 0.0f, float z = 0.0f)
    {
        // Before the new render, the last frame is copied into m_backup so the old fighter stays
        // on screen under the loading indicator instead of a blank image.
        var tex = m_fighterImg.rawImg.texture;
        if (tex != null)
        {
            if (m_backup == null)
                m_backup = new RenderTexture(tex.width, tex.height, 16);
            Graphics.Blit(tex, m_backup);
            m_fighterImg.SetTexture(m_backup);
            m_fighterImg.ShowLoading();
        }
        m_parent.InstantiateAndRenderFighter(m_parent.Fighter, m_fighterImg.transform as RectTransform
            , (go, tex2) =>
            {
                m_fighterImg.rawImg.color = Color.white;
                m_fighterImg.gameObject.SetActive(true);
                go.GetComponent<OrbitalObject>().Btn = m_fighterImg.GetComponent<DragButton>();
                if (overrideRotation)
                {
                    go.transform.localRotation = Quaternion.Euler(0.0f , targetRotation, 0.0f);
                    go.transform.localPosition = new Vector3(x, y, z);
                }
                m_fighterImg.SetTexture(tex2);

                // Reference comparison: only a different fighter object resets the stored position
                // and head mode, so re-renders of the same fighter keep head focus and the
                // recorded full-body position.
                if ((object)m_currentFighter != (object)m_parent.Fighter)
                {
                    m_currentFighter = m_parent.Fighter;
                    m_fighterOriginalPosition = go.transform.position;
                    m_headMode = false;
                }
            });
    }

    /// <summary>
    /// Focus on the head of a fighter gameobject that is currently being showed in the detail panel
    /// </summary>
    /// <param name="focusOnHead">This is a toggle, set to true for focusing on a head, false for restoring full body view.</param>
    public void FocusHead(bool focusOnHead)
    {
        if(m_parent == null)
        {
            return;
        }

        if (m_parent.FighterGO != null)
        {
            //No point in focusing on something that isn't there, so for better code visibility: check if the renderer exists first, then turn on and off the toggle if succesfull
            ObjectRenderer renderer = ObjectRenderer.Instance;
            if (renderer != null)
            {
                // m_headMode stops a repeat call from adding the offset twice.
                if(focusOnHead == true && m_headMode == false)
                {
                    //Move the fighter downwards, so it focuses on the head rather than the center of the body, that is still in the viewable area.
                    Vector3 centerPoint = renderer.anchor.position + (renderer.anchor.forward * FORWARD_OFFSET_FOR_HEAD) + (Vector3.down * VERTICAL_OFFSET_FOR_HEAD);
                    //Bad solution but will work.
                    m_parent.FighterGO.GetComponent<Animator>().Update(Time.deltaTime);
                    var equiphandler = m_parent.FighterGO.GetComponent<FighterEquipment>();
                    var headpos = equiphandler.helmetAnchor.position;
                    // Shifts the whole fighter so the helmet anchor lands on centerPoint.
                    var offset = centerPoint - headpos;
                    m_parent.FighterGO.transform.position += offset;
                    m_parent.FighterGO.GetComponent<OrbitalObject>().ToggleRotateArroundCenterOfMass();
                    m_headMode = true;
                }
                else if (renderer != null && focusOnHead == false && m_headMode == true)
                {
                    // Restores the position captured when this fighter was first rendered.
                    m_parent.FighterGO.transform.position = m_fighterOriginalPosition;
                    m_parent.FighterGO.GetComponent<OrbitalObject>().ToggleRotateArroundCenterOfMass();
                    m_headMode = false;
                }
            }
            // The helmet is set even when the renderer is missing or the mode is unchanged.
            if (focusOnHead)
                ToggleHelmet(false, m_parent.FighterGO);
            else
                ToggleHelmet(true, m_parent.FighterGO);
        }
    }

    /// <summary>
    /// Turn the fighter's helmet on or off. Used for focusing on the head of the fighter
    /// </summary>
    /// <param name="toggle">The desired final state of the helmet; on or off</param>
    private void ToggleHelmet(bool toggle, GameObject fighterGO)
    {
        var equipmentHandler = m_parent.FighterGO.GetComponent<FighterEquipment>();
        EquipableItem head = equipmentHandler.GetItem(SlotType.Head);
        if (head != null)
        {
            // Helmet skin config is applied with the item when showing and with null when hiding,
            // along with the object's active state.
            if(toggle == true)
                m_parent.FighterGO.GetComponent<FighterVisualAspectConfigurator>().ApplyHelmetSkinConfig(m_parent.Fighter.savableSkinConfig.GetSkinConfig(), head);
            else
                m_parent.FighterGO.GetComponent<FighterVisualAspectConfigurator>().ApplyHelmetSkinConfig(m_parent.Fighter.savableSkinConfig.GetSkinConfig(), null);

            head.gameObject.SetActive(toggle);
        }
    }

    public void OnWindowClose()
    {
        if(m_backup != null)
        {
            Destroy(m_backup);
            m_backup = null;
        }
    }
}
