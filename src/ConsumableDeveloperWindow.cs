/*
 * Open clones the template once for each entry in the manager's consumableList and records each
 * clone. The close button only hides the window. OnDisable then destroys the recorded clones and
 * clears the list, so the next Open builds the rows again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ConsumableDeveloperWindow : MonoBehaviour
{
    public ConsumableDeveloperInfo template;
    public RebornButton close;

    public List<GameObject> createdConsumables = new List<GameObject>();

    public void Open()
    {
        close.OnClickEvent += OnCloseHandler;

        // The template is active only during cloning so the clones start active; it is hidden
        // again afterwards.
        template.gameObject.SetActive(true);

        for (int i = 0; i < GFFConsumableItemManager.Instance.consumableList.Length; i++)
        {
            ConsumableDeveloperInfo item = Instantiate(template);
            item.transform.SetParent(template.transform.parent, false);
            item.Initialize(GFFConsumableItemManager.Instance.consumableList[i]);
            createdConsumables.Add(item.gameObject);
        }

        template.gameObject.SetActive(false);
    }

    public void OnCloseHandler(GameObject _source)
    {
        gameObject.SetActive(false);
    }

    public void OnDisabled()
    {
        for (int i = 0; i < createdConsumables.Count; i++)
        {
            Destroy(createdConsumables[i]);
        }
        createdConsumables.Clear();
    }

    private void OnDisable()
    {
        OnDisabled();
    }
}
