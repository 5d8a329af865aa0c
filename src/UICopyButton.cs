/*
 * Attaches OnClick to the required Button in Awake; target holds a serialized Text reference.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UICopyButton : MonoBehaviour
{
    [SerializeField] Text target;

    void Awake ()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        if (!Application.isEditor)
        {
        }
    }
}
