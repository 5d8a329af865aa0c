/*
 * Instantiates dialog prefabs under a HUD canvas and positions them through Dialog.SetPosition.
 * The canvas is looked up once and cached, in this order: an object tagged HudCamera, an active
 * MapHud, an active CityHud, then either hud even if inactive. The transform overload passes on
 * the transform's world position and can switch the new dialog into follow mode. The newest dialog
 * is remembered so that ClearLastDialog can destroy it.
 */
using UnityEngine;

public class DialogManager 
{  
    public static float centerTolerancePercentage = 0.1f;
    public static float diagonalThreshold = 0.1f;
    
    private Canvas cachedCanvas;
    private Dialog lastDialog;

    public Dialog ShowDialog(Transform _transform, Dialog _dialog, float _offsetDistance, bool followTransform = false, Dialog.DialogPosition _forcedPosition = Dialog.DialogPosition.AUTO)
    {
        Dialog dialog = this.ShowDialog(_transform.position, true, _dialog, _offsetDistance, _forcedPosition);

        if (followTransform)
        {
            dialog.SetFollowTransform(_transform, _offsetDistance, _forcedPosition);
        }

        return dialog;
    }
    public Dialog ShowDialog(Vector3 _position, bool _isWorldPosition, Dialog _dialog, float _offsetDistance, Dialog.DialogPosition _forcedPosition = Dialog.DialogPosition.AUTO)
    {
        
        // Once cached, the canvas is not searched for again. If it is destroyed, Unity's null
        // comparison makes the search run anew.
        if (this.cachedCanvas == null)
        {
            //Verifica se existe uma camera de hud em outros estados ( CityHud / MapHud)
            var _hudCamera = GameObject.FindGameObjectWithTag("HudCamera");
            if(_hudCamera != null)
            {
                this.cachedCanvas = _hudCamera.GetComponent<Canvas>();
            }
            //caso nao exista hud, verifica as outras camera de huds dos estados do game e atribui uma no canvas
            else if (MapHud.Instance != null && MapHud.Instance.transform.root.gameObject.activeSelf)
            {
                this.cachedCanvas = MapHud.Instance.GetComponent<Canvas>();
            }
            else if(CityHud.Instance != null && CityHud.Instance.transform.root.gameObject.activeSelf)
            {
                this.cachedCanvas = CityHud.Instance.GetComponent<Canvas>();
            }
            else if (MapHud.Instance != null)
            {
                this.cachedCanvas = MapHud.Instance.GetComponent<Canvas>();
            }
            else if (CityHud.Instance != null)
            {
                this.cachedCanvas = CityHud.Instance.GetComponent<Canvas>();
            }

            if (this.cachedCanvas == null)
            {
                // When no canvas is found, nothing is instantiated and the caller receives null.
                return null;
            }
        }
        
        Dialog dialog = MonoBehaviour.Instantiate<Dialog>(_dialog);
        // Passing worldPositionStays as false keeps the prefab's local layout under the canvas.
        dialog.transform.SetParent(this.cachedCanvas.transform, false);
        
        dialog.SetPosition(_position, _isWorldPosition, _offsetDistance, _forcedPosition);
        this.lastDialog = dialog;
        return dialog;
    }

    public void ClearLastDialog()
    {
        // Only the newest dialog is tracked, so earlier ones are not destroyed here.
        if (this.lastDialog)
        {
            MonoBehaviour.Destroy(this.lastDialog.gameObject);
        }
    }
}
