/*
 * Initialize shows the panel and clones the template once for each entry in heroes.heroes,
 * collecting the clones in garbage. Close hides the panel, destroys every collected clone and
 * empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeveloperHeroesPanel : MonoBehaviour
{
    public HeroFightersUnlocks heroes;
    public HeroesResidenceTemplate template;

    public List<GameObject> garbage = new List<GameObject>();

    public void Initialize()
    {
        gameObject.SetActive(true);

        template.gameObject.SetActive(true);

        for (int i = 0; i < heroes.heroes.Count; i++)
        {
            HeroesResidenceTemplate hero = Instantiate(template);
            hero.Initialize(heroes.heroes[i]);
            // SetParent without false keeps the world transform, so local scale and position are
            // reset right after to fit the layout.
            hero.transform.SetParent(template.transform.parent);
            hero.transform.localScale = Vector3.one;
            hero.transform.localPosition = Vector3.zero;
            garbage.Add(hero.gameObject);
        }
        template.gameObject.SetActive(false);
    }

    public void Close()
    {
        gameObject.SetActive(false);

        for (int i = 0; i < garbage.Count; i++)
        {
            Destroy(garbage[i]);
        }
        garbage.Clear();
    }
}
