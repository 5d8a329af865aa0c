/*
 * Holds tunable weights for the AI as an editable asset. Each field is one score term. Positive
 * weights by default reward a cell for reaching or backstabbing enemies. Enemy weights are driven
 * by the target's life or state. Negative weights by default penalize exposure, range, distance
 * from centre, walls and traps.
 */
using UnityEngine;

public class AIWeightsTableSO : ScriptableObject {

    [Header("Positive Weights")]
    [Tooltip("Weight added based on distance to enemies, nearest is better")]
    public float distanceToEnemy = 100f;
    [Tooltip("We add this weight foreach enemy i can attack")]
    public float canAttack = 200f;
    [Tooltip("We add this weight foreach enemy i can attack in this back")]
    public float canBackstab = 500f;
    [Tooltip("We add this weight to each cell based on how near is from a backstap cell")]
    public float nearBackstap = 50f;

    /// <summary>
    /// Stunned and ground are set per asset: a positive value favours such enemies and a negative
    /// value avoids them.
    /// </summary>
    [Space(10)]
    [Header("Enemy Weights")]
    [Tooltip("Add this weight based on enemies life. Less is better")]
    public float enemyLife = 100f;
    [Tooltip("Add this weight if enemy is stuned. Use positive values to attack stunne denemies or negative ones in other case")]
    public float stunned = -100f;
    [Tooltip("Add this weight if enemy is in the ground. Use positive values to attack enemies in the ground or negative ones in other case")]
    public float ground = 100f;

    /// <summary>
    /// Defaults here are all below zero, but they are plain serialized floats, so an asset can give
    /// them any sign.
    /// </summary>
    [Space(10)]
    [Header("Negative Weights")]
    [Tooltip("Add this weight foreach enemy that can attack me in the evaluated position")]
    public float canBeAttacked = -150f;
    [Tooltip("Add this weight foreach enemy that can backstab me")]
    public float canBeBackstabed = -150f;
    [Tooltip("Add this weight if the evaluated cell is below my attack range. Only applied for units with attack range > 1")]
    public float notInPerfectRange = -200f;
    [Tooltip("Cells near center are better")]
    public float distanceToCenter = -50f;
    /// <summary>
    /// Wall and trap weights are counted once for each matching neighbour. With the default
    /// nearAWall of -100, a cell that has two wall neighbours gets -200.
    /// </summary>
    [Tooltip("Cells near walls are worse. Added foreach neighbour cell which is a wall.")]
    public float nearAWall = -100f;
    [Tooltip("Cells near traps are worse. Added foreach neighbour cell which is a trap.")]
    public float nearATrap = -30f;


}
