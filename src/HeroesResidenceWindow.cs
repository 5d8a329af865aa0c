/*
 * Window listing one HeroesResidenceTemplate card for each hero not marked notAvailable. Open
 * refreshes hero status and limits the HUD resource bar to hero resources. It then destroys the
 * previous cards and clones the hidden template per hero, keeping the clones in garbage. OnEnable
 * re-initializes the existing cards in the same hero order, so their lock state stays current.
 * Close unloads the card sprites and unused assets, then restores the HUD resources.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroesResidenceWindow : GFFWindow
{
    public const string HEROES_SCRIPTABLES_PATH = "HeroesScriptables";

    public HeroesResidenceTemplate template;

    public List<GameObject> comingSoonTemplates = new List<GameObject>();

    List<HeroFigtherSO> heroes = new List<HeroFigtherSO>();
    List<GameObject> garbage = new List<GameObject>();

    /// <summary>
    /// CheckTemplatesStatus relies on garbage holding cards in the order CreateTemplates added
    /// them, pairing the n-th available hero with the n-th card.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        CheckTemplatesStatus();
    }

    public override void Open()
    {
        base.Open();

        FighterManager.Instance.CheckXenaStatus();
        CityHud.Instance.EnableSpecificResources(FighterManager.Instance.heroesUnlocks.GetAllHerosResources());
        EventTracker.Instance.UIInteraction("View", "Hero Residence", "Window");

        ClearTemplates();
        CreateTemplates();
    }

    /// <summary>
    /// Always passes true to the base close, whatever _withAnimation is. Cards are kept here with
    /// only their sprites unloaded; ClearTemplates on the next Open destroys them.
    /// </summary>
    public override void Close(bool _withAnimation = true)
    {
        base.Close(true);

        for (int i = 0; i < garbage.Count; i++)
        {
            garbage[i].GetComponent<HeroesResidenceTemplate>().Close();
        }

        Resources.UnloadUnusedAssets();
        CityHud.Instance.RestoreResources();
    }

    public void ClearTemplates()
    {
        for (int i = 0; i < garbage.Count; i++)
        {
            garbage[i].GetComponent<HeroesResidenceTemplate>().Close();
            Destroy(garbage[i]);
        }
        garbage.Clear();
    }

    public void CreateTemplates()
    {
        heroes = FighterManager.Instance.heroesUnlocks.heroes;
        // The template is active only while cloning, so the copies start active, and it is hidden
        // again so it never shows as a card itself.
        template.gameObject.SetActive(true);
        for (int i = 0; i < heroes.Count; i++)
        {
            if (!heroes[i].notAvailable)
            {
                HeroesResidenceTemplate instance = Instantiate(template);
                instance.Initialize(heroes[i]);
                instance.transform.SetParent(template.transform.parent);
                instance.transform.localScale = Vector3.one;
                instance.transform.localPosition = Vector3.zero;
                garbage.Add(instance.gameObject);
            }
        }
        template.gameObject.SetActive(false);

        // Coming-soon placeholders are moved after the new cards so they stay last in the layout
        // order.
        for (int i = 0; i < comingSoonTemplates.Count; i++)
        {
            comingSoonTemplates[i].transform.SetAsLastSibling();
        }
    }

    public void CheckTemplatesStatus()
    {
        heroes = FighterManager.Instance.heroesUnlocks.heroes;
        int templateIndex = 0;
        // Stops when either the heroes or the existing cards run out; before the first Open
        // garbage is empty and nothing is updated.
        for (int i = 0; i < heroes.Count && templateIndex < garbage.Count; i++)
        {
            if (!heroes[i].notAvailable)
            {
                garbage [templateIndex].GetComponent<HeroesResidenceTemplate>().Initialize(heroes[i]);
                templateIndex++;
            }
        }
    }
}
