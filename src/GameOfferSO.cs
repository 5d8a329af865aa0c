/*
 * A ScriptableObject asset that holds one offer content entry.
 */
using UnityEngine;

public class GameOfferSO : ScriptableObject
{
    public GameOfferContent offer;

    public GameOfferSO()
    {
    }

}
