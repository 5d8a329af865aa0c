/*
 * A hero-token loot entry, receivable only while the unlocks tied to its token type are still
 * incomplete.
 */
using UnityEngine;

public class HeroTokenLootItem : DynamicCurveLootItem {

    public type tokenType = type.LEONIDAS_TOKEN;

    public enum type {
        LEONIDAS_TOKEN,
        MINOTAUR_TOKEN,
        XENA_TOKEN
    }

    /// <summary>
    /// Leonidas tokens check all heroes, Minotaur tokens check all creatures, and Xena tokens check
    /// the single Xena unlock. Each returns true only while that set is not yet fully unlocked.
    /// </summary>
    public bool CanReceibe() {
        bool _canReceive = false;
        if (tokenType == type.LEONIDAS_TOKEN) {
            _canReceive = !FighterManager.Instance.heroesUnlocks.HasAllHeroesUnlocks();
        } else if (tokenType == type.MINOTAUR_TOKEN) {
            _canReceive = !FighterManager.Instance.heroesUnlocks.HasAllCriaturesUnlocks();
        } else if (tokenType == type.XENA_TOKEN) {
            _canReceive = !FighterManager.Instance.heroesUnlocks.HasXenaUnlock();
        }

        return _canReceive;
    }
}
