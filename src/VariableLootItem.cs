using UnityEngine;

public class VariableLootItem : GenericLootInfo {

    

    /// <summary>
    /// En cada indice de la array de chances se define la probabilidad de que el loot
    /// salga. El sumatorio de todas las probabilidades deberia ser 1.0f. Lo dificil de
    /// esta tabla esta cuando se entrega el loot en el indice -1 que se entrega cuando
    /// el loot no esta previamente definido.
    /// </summary>
    public float[] chances;
    /// <summary>
    /// Si es 0 significa que la variable con la que se esta calculando el loot se 
    /// emplea como index en el array de chances.
    /// </summary>
    public bool zeroBased = true;
}
