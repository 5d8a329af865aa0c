/*
 * Counts the shared static cont up to 1000 in the first frame; after that, frames do nothing.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

public class CombatRandomTest : MonoBehaviour
{
    public static int cont;

    // Update is called once per frame
    void Update()
    {
        if ( cont < 1000 )
        {
            while ( cont < 1000 )
            {
                cont++;
            }
        }
    }
}
