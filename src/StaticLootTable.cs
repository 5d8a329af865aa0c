using UnityEngine;


/// <summary>
/// Un loot con probabilidad fija solo atiende a la probabilidad basica del Loot (baseChance) este script carece
/// de probabilidades dependiendo de un parametro (variables).
/// </summary>
public class StaticLootTable : GenericLootTable<StaticLootItem>
{

    /// <summary>
    /// The level or variable is ignored. The weight is the same at every level.
    /// </summary>
    public override float CalculateFinalChance(StaticLootItem _item, float _variable = -1){
        return _item.baseChance;
    }
}
