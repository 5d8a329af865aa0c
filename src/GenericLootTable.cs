using UnityEngine;
using System.Collections.Generic;



/// <summary>
/// Clase base para las tablas de loot. Las tablas de loot son las que se encargan de
/// escoger Loot entre una lista de items Loot, dependiendo de cada tipo de tabla, calculandose esta
/// de forma distinta.
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class GenericLootTable<T> : MonoBehaviour where T : GenericLootInfo
{
    // <summary>
    // Meta level maximo de las tablas de loot, en caso de llegar
    // a este punto el loot no influira en la curva de dificultad.
    // </summary>
    private const float MAX_LOOT_METALEVEL = 50f;
    /// <summary>
    /// Las tablas de loot pueden tener tags. Despues a la hora de seleccionar
    /// loot, los loot seleccionados pueden tener un cierto tag, lo cual los limitara
    /// formando "nodos" en la seleccion de items.
    /// </summary>
    public string itemsTag;
    /// <summary>
    /// With tagOnly set, items are matched against the tag in the stricter way that
    /// CompatibleWithTag applies to its second argument.
    /// </summary>
    public bool tagOnly;
    public bool useLiveEventTag;
    /// <summary>
    /// Lista de items que puede tener una tabla de loot.
    /// Los items normalmente suelen ser prefabs con el script invisible del item.
    /// </summary>
    public List<T> itemList;

    /// <summary>
    /// Returns the unnormalised weight of one item. OpenRandom divides by the total, so only the
    /// ratios between items matter.
    /// </summary>
    public abstract float CalculateFinalChance(T _item, float _variable);
    /// <summary>
    /// Selecciona un loot de entre todos.
    /// </summary>
    /// <returns>El loot seleccionado</returns>
    public virtual T RandomItem(RandomItemOptions _options, float _lootMetaLevel = -1, System.Predicate<GenericLootInfo> _filter = null, bool reduceChance = true)
    {
        // Levels above 50 are treated as 50, so the odds stop changing past that point. The
        // default of -1 is passed through unchanged.
        if (_lootMetaLevel > MAX_LOOT_METALEVEL)
        {
            _lootMetaLevel = MAX_LOOT_METALEVEL;
        }
        string tag;
        // With no options given, a fresh set is built from the table's own tag, or from the live
        // event's tag when useLiveEventTag is on.
        if (_options == null)
        {
            if (useLiveEventTag)
            {

                tag = LiveEventManager.Instance.currentEvent.GetTag();
                _options = new RandomItemOptions(Rarity.NONE, tag, tagOnly);
            }
            else
            {
                _options = new RandomItemOptions(Rarity.NONE, itemsTag, tagOnly);
            }
        }

        // The rarity is rolled only when no rarity was asked for and no earlier roll happened.
        // isRandomRarity records that the rarity came from a roll and was not requested.
        if (!_options.isRandomRarity && _options.rarity == Rarity.NONE)
        {
            RandomRarity randomRarity = GetComponent<RandomRarity>();
            if (randomRarity != null)
            {
                _options.rarity = randomRarity.GetRarity();
                _options.isRandomRarity = true;
            }
        }

        // Any options that arrive without a tag take the table's tag and tagOnly, even when the
        // caller passed its own options.
        if (string.IsNullOrEmpty(_options.itemsTag))
        {
            if (useLiveEventTag)
            {
                _options.itemsTag = LiveEventManager.Instance.currentEvent.GetTag();
            }
            else
            {
                _options.itemsTag = itemsTag;
            }
            _options.tagOnly = tagOnly;
        }

        List<T> _filteredItems = PrepareItemList(_options, _lootMetaLevel, _filter);

        T itemToReturn = null;
        itemToReturn = OpenRandom(_lootMetaLevel, _filteredItems, reduceChance);
        // reduce chance if an item was selected
        if (reduceChance && itemToReturn != null)
        {
            // Anadimos el item que ha salido al diccioanrio
            ReduceChance(itemToReturn);
        }
        // If a rolled rarity leaves nothing to pick, the pick is retried once with Rarity.NONE.
        // That retry cannot roll again because isRandomRarity is still true.
        if (_options.isRandomRarity && _options.rarity != Rarity.NONE && itemToReturn == null){
            _options.rarity = Rarity.NONE;
            itemToReturn = RandomItem(_options, _lootMetaLevel, _filter, reduceChance);
        }
        // The flag is cleared so that a caller reusing the same options object gets a fresh rarity
        // roll next time.
        _options.isRandomRarity = false;
        return itemToReturn;
    }

    /// <summary>
    /// Coge un loot de entre una lista filtrada, generalmente esta lista es el resultado de filtrar la lista
    /// de loot dependiendo del tag de la tabla y de otros filtros que pueda haber como el limite de quantity.
    /// Este algoritmo es mejorable, actualmente calcula el total de todos los loot posibles para poder hacer
    /// un random y luego al hacerlo sobre un rango unificado calcula en que parte está cada uno.
    /// </summary>
    /// <param name="_var"> En ocasiones los loot se pueden calcular dependiendo de un parametro, el _var es ese parametro. </param>
    /// <param name="_filteredItems"> El resultado de algun tipo de filtrado de la lista de items. </param>
    /// <returns></returns>
    private T OpenRandom(float _var, List<T> _filteredItems, bool _reduceChance = true)
    {
        // Both lists run parallel to _filteredItems, with one entry per item at the same index.
        List<float> _itemChances = new List<float>();
        List<int> _itemTimesTaken = new List<int>();
        float _totalOdds = 0.0f;
        float _totalSum = 0.0f;
        int _totalTimesMax = 0;
        for (int i = 0; i < _filteredItems.Count; i++)
        {
            int _itemPopCount = 0;
            if (GameFSM.gameData != null)
            {
                _itemPopCount = GameFSM.gameData.FindItemPoppedCount(name, _filteredItems[i].lootInfoPath);
            }
            _itemTimesTaken.Add(_itemPopCount);
            _totalTimesMax += _itemPopCount;

            float _finalChance = 0.0f;
            _finalChance = CalculateFinalChance(_filteredItems[i], _var);

                // Zero weights are still added to the lists so that the indices stay aligned with
                // _filteredItems.
                _totalOdds += _finalChance;
                _itemChances.Add(_finalChance);
        }
        for (int i = 0; i < _filteredItems.Count; i++)
        {
            if (_totalOdds == 0)
            {
                _itemChances[i] = 0.0f;
            }
            else
            {
                _itemChances[i] = _itemChances[i] / _totalOdds;
            }
            // The normalised share goes through DeltaDataProvider before the repeat penalty is
            // applied.
            _itemChances[i] = DRAVOLIN.DeltaDataProvider.GetDeltaData(_itemChances[i]);
            // Items drawn less often get a larger multiplier. For example, with counts 3 and 1 the
            // total is 4, so the multipliers are 2 and 4. The +1 keeps the most-drawn item above
            // zero when only one item has been drawn.
            _itemChances[i] = _itemChances[i] * (_totalTimesMax - _itemTimesTaken[i]+1);
            _totalSum += _itemChances[i];
        }
        for (int i = 0; i < _filteredItems.Count; i++)
        {
            // If every weight is zero, _totalSum is zero and this gives NaN. GetChanceIndex then
            // matches nothing and the method returns null.
            _itemChances[i] = _itemChances[i] / _totalSum;
        }

        int _chanceIndex = GetChanceIndex(_itemChances);
        if (_chanceIndex == -1)
        {
            return null;
        }
        else
        {
            return _filteredItems[_chanceIndex];
        }
    }

    /// <summary>
    /// Prepara la lista de items filtrandola por rareza, tag y filtro. Estaria bien
    /// limpiar la lista de items filtrada despues de usarla aniadiendo/implementando algun tipo de objectpool en las
    /// factories.
    /// </summary>
    /// <returns></returns>
    protected virtual List<T> PrepareItemList(RandomItemOptions _options, float _lootMetalevel, System.Predicate<GenericLootInfo> _filter = null)
    {
        // Items with Rarity.NONE pass every rarity filter, as do all items when no rarity was
        // asked for.
        List<T> newItemList = itemList.FindAll(x => x != null &&
                                                    (_options.rarity == Rarity.NONE || x.GetRarity() == Rarity.NONE || x.GetRarity() == _options.rarity) &&
                                                    (x != null && (x.CompatibleWithTag(_options.itemsTag, _options.tagOnly)) &&
                                                    (_filter == null || _filter(x))));
        return newItemList;
    }

    /// <summary>
    /// Tras seleccionar un Loot y consumirse dejando un minimo se reduce la probabilidad del loot borrandolo
    /// de alguna lista o incrementandole el contador de veces consumido o algo similar.
    /// </summary>
    /// <param name="_item"></param>
    protected virtual void ReduceChance(GenericLootInfo _item) {
        if (GameFSM.gameData != null) {
            // Counts are stored per table name and per item path, and OpenRandom reads them back
            // to lower the odds of repeats.
            GameFSM.gameData.AddItemChosen(name, _item.lootInfoPath);
        }
    }

    /// <summary>
    /// Devuelve el indice del elemento seleccionado por el random dentro de una lista de opciones donde
    /// cada opcion tiene un peso o probabilidad y lads suma de probabilidades de todas las opciones es 1.0f
    /// </summary>
    /// <param name="_chances"></param>
    /// <returns></returns>
    int GetChanceIndex(List<float> _chances)
    {
        int _index = -1;
        float _start = 0;
        float _rand = Random.value;
        // This walks a cumulative sum. For example, with chances 0.2 and 0.8, a roll of 0.5 passes
        // 0.2, fails, and then matches 1.0 at index 1.
        for (int i = 0; i < _chances.Count; i++)
        {
            float _end = _chances[i];

            if (_rand <= _end + _start)
            {
                _index = i;
                break;
            }

            _start += _end;
        }

        // It returns -1 when the list is empty or when float rounding leaves the total below the
        // roll.
        return _index;
    }
}
