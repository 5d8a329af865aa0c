/*
 * ScriptableObject asset that stores one carnival, with get and set access and a validity check;
 * ConfigureRoulette acts on the carnival passed to it, not on the stored field.
 */
using UnityEngine;

public class CarnivalConfigurator : ScriptableObject
{
    [SerializeField]
    private SerializableCarnival carnival;

    public void ConfigureRoulette(string tag, SerializableCarnival carnival)
    {
        if (carnival != null)
        {
            string errorMessage = string.Empty;
            if (!carnival.Configure(tag, out errorMessage))
            {
            }
        }
    }

    public SerializableCarnival GetCarnival()
    {
        return carnival;
    }

    public void SetCarnival(SerializableCarnival _carnival)
    {
        carnival = _carnival;
    }

    public bool isValid(out string error)
    {
        error = string.Empty;
        // The && short-circuits, so ConfigureChest runs only when ConfigureAssets has succeeded.
        return carnival.ConfigureAssets(ref error) && carnival.ConfigureChest(ref error);
    }
}
