/*
 * Holds the city fighter's training hit particle and sound clip sets, and returns a random clip
 * from shouts.
 */
using UnityEngine;

public class FXHitContainerCity : FXHitContainerBase
{


    public GameObject particleHitTraining;
    public AudioClip[] soundFxGrunt;
    public AudioClip[] attackStart;
    public AudioClip[] shouts;

    public AudioClip[] soundFxMetal;


    public AudioClip GetRandomShout()
    {
        return shouts[UnityEngine.Random.Range(0, shouts.Length)];
    }








}
