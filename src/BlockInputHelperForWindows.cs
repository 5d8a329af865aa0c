/*
 * Counts enabled blocking windows in a static counter shared by every instance. While an instance
 * is enabled, it turns off camera drag and zoom if they were on. When disabled, it lowers the
 * count and turns back on only what it switched off. IsBlockingInput reports whether any instance
 * is still enabled.
 */
using UnityEngine;

/// <summary>
/// Helper MonoBehaviour to disable camera drag and zoom while the attached gameobject is active
/// </summary>
public class BlockInputHelperForWindows : MonoBehaviour
{
    /// <summary>
    /// Each enable adds one and each disable removes one, so with two windows open the count is 2,
    /// and closing one leaves 1.
    /// </summary>
    public static int blockingWindowsOpened = 0;

    /// <summary>
    /// Set only when this instance turned the feature off, so disabling never turns on movement
    /// that was already off.
    /// </summary>
    private bool m_restoreCameraMove;
    private bool m_restoreCameraZoom;

    private void OnEnable()
    {
        blockingWindowsOpened++;

        if (CameraBehaviour.Instance != null && CameraBehaviour.Instance.RtsCamera != null)
        {
            if (CameraBehaviour.Instance.RtsCamera.CanMove)
            {
                m_restoreCameraMove = true;
                CameraBehaviour.Instance.ToggleDrag(false);
            }
            if (CameraBehaviour.Instance.RtsCamera.CanZoom)
            {
                m_restoreCameraZoom = true;
                CameraBehaviour.Instance.ToggleZoom(false);
            }
        }
    }

    private void OnDisable()
    {
        blockingWindowsOpened--;

        if (CameraBehaviour.Instance != null && CameraBehaviour.Instance.RtsCamera != null)
        {
            if (m_restoreCameraMove)
                CameraBehaviour.Instance.ToggleDrag(m_restoreCameraMove);
            if (m_restoreCameraZoom)
                CameraBehaviour.Instance.ToggleZoom(m_restoreCameraZoom);
        }

        // Cleared so the next enable records camera state afresh.
        m_restoreCameraMove = false;
        m_restoreCameraZoom = false;
    }

    public static bool IsBlockingInput()
    {
        return blockingWindowsOpened > 0;
    }
}
