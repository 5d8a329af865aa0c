using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A gmao displayed as a 3D object mainly on board, for targeting skills
/// </summary>
public class TargetSkillMarker : MonoBehaviour
{
    public Text label;
    public Canvas worldCanvas;
    public Animator animator;

    void Awake()
    {
        worldCanvas.worldCamera = Camera.main;
    }

    public void UpdateText(int _steps)
    {
        // A negative step count hides the label. It is never shown again here, so later positive
        // values set the text on a hidden label.
        if (_steps < 0)
        {
            label.gameObject.SetActive(false);
        }
        else
        {
            label.text = _steps.ToString();
        }
    }

    public void ToggleAnimation(bool _toggle)
    {
        animator.enabled = _toggle;
    }
}
