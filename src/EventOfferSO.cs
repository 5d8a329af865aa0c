using UnityEngine;

/// <summary>
/// Asset holding one online offer definition.
/// </summary>
public class EventOfferSO : ScriptableObject
{

    public OnlineOfferDefinition offer;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

}
