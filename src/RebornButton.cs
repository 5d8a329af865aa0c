/*
 * Wraps a Unity Button to add C# events for click, pointer down and up, press state and cancel,
 * plus click sounds and a grey disabled look. Clicks reach OnClick through a listener added in
 * OnEnable. OnClick filters them, plays a sound through SoundManager and raises OnClickEvent.
 * Pointer and cancel events come straight from the EventSystem interfaces. Setting interactable
 * updates the Button and swaps materials on this object and its children; the disabled material
 * and the default click clip are static, shared by all instances.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Helper
/// </summary>
[RequireComponent(typeof(Button))]
public class RebornButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, ICancelHandler
{
    public delegate void SourceDelegate(GameObject _source);
    public delegate void PressDelegate(GameObject _source, bool _press);
    public delegate void DragDelegate(GameObject _source, Vector2 _delta);

    public event SourceDelegate OnCancelEvent;

    public event SourceDelegate OnClickEvent;

    public event SourceDelegate OnPointerDownEvent;

    public event SourceDelegate OnPointerUpEvent;

    public event PressDelegate OnPointerPressEvent;
    
    public bool useDefaultAudioClipIfNull = true;
    public AudioClip audioClip;

    Button btnReference;
    /// <summary>
    /// Caches the Button on first access, so the property works even before Awake; the setter does
    /// nothing.
    /// </summary>
    [HideInInspector]
    public Button Button
    {
        get
        {
            if (btnReference == null)
            {
                btnReference = GetComponent<Button>();
            }

            return btnReference;
        }

        private set { }
    }
    
    public bool colorTintGreyOnDisable = true;
    public bool interactable
    {
        get
        {
            return Button.interactable;
        }
        set
        {
            // Any exception from the Button is swallowed, so the material switch below still runs.
            try
            {
                Button.interactable = value;
            }catch(System.Exception)
            {

            }            
            SwitchMaterial(value);
        }
    }

    /// <summary>
    /// Loaded from Resources when first needed and then reused by every instance.
    /// </summary>
    static Material disabledMat;

    static AudioClip defaultAudioClip; 

    #region MonoBehaviour callbacks

    void Awake()
    {
        // ColorBlock is a struct, so it is copied, changed and assigned back. The alpha of 1 keeps
        // the disabled tint fully opaque.
        if (colorTintGreyOnDisable && Button.transition == Selectable.Transition.ColorTint)
        {
            Color col = Button.colors.disabledColor;
            col.a = 1;
            ColorBlock cBlock = Button.colors;
            cBlock.disabledColor = col;
            Button.colors = cBlock;
        }
        
        if (defaultAudioClip == null)
        {
            defaultAudioClip = Resources.Load("GeneralClick") as AudioClip;
        }
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable, so the listener is registered once per enable.
        Button.onClick.AddListener(OnClick);

        if (Button.targetGraphic != null)
        {
            Button.targetGraphic.raycastTarget = true;
        }
    }

    void OnDisable()
    {
        // This removes only this component's OnClick listener; OnEnable adds it back.
        Button.onClick.RemoveListener(OnClick);
    }
    #endregion

    #region IPointerXXXHandler implementation

    void ICancelHandler.OnCancel(BaseEventData eData)
    {
        // Each handler returns early when not interactable, so a disabled button raises none of
        // these events.
        if (!interactable)
        {
            return;
        }

        if (OnCancelEvent != null)
        {
            OnCancelEvent(this.gameObject);
        }
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eData)
    {
        if (!interactable)
        {
            return;
        }

        if (OnPointerDownEvent != null)
        {
            OnPointerDownEvent(this.gameObject);
        }
        
        // Press subscribers get true here and false on pointer up, each after the matching down or
        // up event.
        if (OnPointerPressEvent != null)
        {
            OnPointerPressEvent(this.gameObject, true);
        }
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eData)
    {
        if (!interactable)
        {
            return;
        }

        if (OnPointerUpEvent != null)
        {
            OnPointerUpEvent(this.gameObject);
        }

        if (OnPointerPressEvent != null)
        {
            OnPointerPressEvent(this.gameObject, false);
        }
    }
    #endregion
        
    #region Button callbacks

    protected virtual void OnClick()
    {
        // A click is also dropped when CameraBehaviour exists and reports ThereWasADrag.
        if(!interactable || (CameraBehaviour.Instance != null && CameraBehaviour.Instance.ThereWasADrag()))
        {
            return;
        }

        // An assigned clip always wins. The default clip is used only when none is assigned and
        // useDefaultAudioClipIfNull is set; otherwise nothing plays.
        AudioClip playClip = null;

        //No useful audioclip has been assigned to this button, so play a default one
        if ((audioClip == null) && useDefaultAudioClipIfNull)
        {
            playClip = defaultAudioClip;
        }
        else if(audioClip != null)
        {
            playClip = audioClip;
        }

        if (playClip != null && SoundManager.Instance != null)
        {
            SoundManager.Instance.Play2DSound(playClip, SoundManager.SoundMangerAudiomixers.SFX);
        }

        // Subscribers run after the sound, and only when the filters above passed.
        if (OnClickEvent != null)
        {
            OnClickEvent(this.gameObject);
        }
    }
    #endregion

    #region Aux
    public void SwitchMaterial(bool _interactable)
    {
        if (colorTintGreyOnDisable && Button.transition == Selectable.Transition.ColorTint)
        {
            if (disabledMat == null)
            {
                disabledMat = Resources.Load<Material>("DisabledButtonMaterial");
            }

            Material mat = disabledMat;

            // A null material makes each Graphic fall back to its default material, which restores
            // the normal look.
            if (_interactable)
            {
                mat = null;
            }

            Graphic graphic = GetComponent<Graphic>();

            // The exact-type test skips Text, so labels are not greyed by the material. Subclasses
            // of Text do not match and still get it.
            if (graphic != null && !graphic.GetType().Equals(typeof(Text)))
            {
                graphic.material = mat;
            }

            // Passing true includes inactive children, and the results include this object's own
            // Graphic as well.
            Graphic[] graphics = GetComponentsInChildren<Graphic>(true);

            foreach (Graphic graph in graphics)
            {
                if (graph.GetType().Equals(typeof(Text)))
                {
                    Color temp = graph.color;
                    // Reassigning the same colour marks the Text dirty, so it redraws with the new
                    // state.
                    graph.color = temp; //Force Shader recalculation
                }
                else
                {
                    graph.material = mat;
                }
            }
        }
    }
    #endregion
}
