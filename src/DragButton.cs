/*
 * Re-raises Unity's pointer down, pointer up and drag events for this object as C# events. Each
 * event passes the object along with either the press state or the drag delta in screen pixels.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public delegate void DragDelegate( GameObject _source, Vector2 _delta );
    public delegate void PressDelegate( GameObject _source, bool _press );

    public event PressDelegate OnPointerPressEvent;
    public event DragDelegate OnDragEvent;

    void IDragHandler.OnDrag( PointerEventData eData )
    {
        // Handlers are optional; with none attached, the event is ignored.
        if ( OnDragEvent != null )
        {
            OnDragEvent( this.gameObject, eData.delta );
        }
    }

    void IPointerDownHandler.OnPointerDown( PointerEventData eData )
    {
        if ( OnPointerPressEvent != null )
        {
            OnPointerPressEvent( this.gameObject, true );
        }
    }

    void IPointerUpHandler.OnPointerUp( PointerEventData eData )
    {
        if ( OnPointerPressEvent != null )
        {
            OnPointerPressEvent( this.gameObject, false );
        }
    }
}
