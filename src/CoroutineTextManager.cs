/*
 * Keeps this component alive across scene loads, and the Instance getter stores the first instance
 * it is read from as the shared one.
 */
using UnityEngine;

public class CoroutineTextManager : MonoBehaviour
{

    private static CoroutineTextManager instance;
    public CoroutineTextManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = this;
            }
            return instance;
        }
    }
	
	private void Awake() {
		DontDestroyOnLoad(this);
	}
}
