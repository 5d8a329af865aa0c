/*
 * Holds inspector-assigned particle objects and audio clips for combat effects: hits on flesh or
 * metal, skills, death, healing, dodges, landing, floor impacts and an optional arena entrance
 * with its own sound and delay. It declares no methods of its own, so other code reads these
 * public fields directly; each array field holds several clips for one event.
 */
using UnityEngine;

#region FX
public class FXHitContainerCombat : FXHitContainerBase
{
    public GameObject particleHitFlesh;

    public GameObject particleHitMetal;

    public GameObject particleDoSkill;

    public GameObject particleDead;

    public GameObject particleEnergyFull;

    public GameObject particlePushDust;

    public GameObject particleFallOrJump;

    public GameObject particleHeavyHitFloor;

    public GameObject particleHealing;

    public GameObject particlesDodge;

    // Hostages Arena
    public GameObject optionalEnterArenaParticles;

    public AudioClip optionalEnterArenaSound;

    public float enterArenaParticlesDelay = 0;

    // SOUNDS
    public AudioClip[] soundFxFlesh;

    public AudioClip[] soundFxMetal;

    public AudioClip[] soundFxDamage;

    public AudioClip[] soundFxDeath;

    public AudioClip[] soundFxGrunt;

    public AudioClip[] soundFxJump;

    public AudioClip[] soundFxFall;

    public AudioClip[] soundFxAttackStart;

    public AudioClip[] soundFxPushedLoop;

    public AudioClip soundHeavyHitFloor;

    public AudioClip[] shout;

    public AudioClip skillScream;

    public AudioClip[] taunt;
}
#endregion FX
