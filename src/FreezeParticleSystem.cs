using UnityEngine;
 
 
public class FreezeParticleSystem : MonoBehaviour
{
    [SerializeField]
    private float timeToFreeze;   //in seconds
 
 
    private void Start()
    {
        //Freeze the particle system at the specified time.
        ParticleSystem ps = GetComponent<ParticleSystem>();
        // Simulating with restart set to true fast-forwards from a fresh start to timeToFreeze
        // seconds, then pauses so the effect stays frozen at that frame, children included.
        ps.Simulate(timeToFreeze, true);
        ps.Pause(true);
    }
}
