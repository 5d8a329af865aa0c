/*
 * Extends live matches with a fixed setup: class restrictions, a skin color override, special
 * bonuses and a serialized chained match. SetFixedFromRandomMatches replaces that chained match,
 * and HasToConfigure returns a separate flag that is set through IsConfigured.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class SerializableLiveMatchesFixed :SerializableLiveMatches
{
    #pragma warning disable CS0414

        [Newtonsoft.Json.JsonProperty]
        [SerializeField]
        private FighterClassRestrictionsSV[] m_fighterClassRestrictions;

        [Newtonsoft.Json.JsonProperty]
        [SerializeField]
        private string m_eventSkinColorOverride;

        [Newtonsoft.Json.JsonProperty]
        [SerializeField]
        private BonusType[] m_specialBonuses;

    #pragma warning restore CS0414

        //Only Fixed Lives

        [Newtonsoft.Json.JsonProperty]
        [SerializeField]
        private SerializableChainedMatch m_chainedMatch;


        /// <summary>
        /// Not serialized and false by default; HasToConfigure returns exactly what IsConfigured
        /// last stored.
        /// </summary>
        private bool m_isConfigure = false;

    public enum BonusType
    {
        None,
        DoubleXP,
        DougleReward
    }


    public SerializableChainedMatch GetChainedMatch ()
    {
        return m_chainedMatch;
    }

    public FighterClassRestrictionsSV[] GetFightersRestrictions ()
    {
        return m_fighterClassRestrictions;
    }

    public string GetSkinColorOverride ()
    {
        return m_eventSkinColorOverride;
    }
    public bool HasToConfigure()
    {
        return m_isConfigure;
    }
    public void IsConfigured(bool configured)
    {
        m_isConfigure = configured;
    }
    public void SetFixedFromRandomMatches(SerializableChainedMatch chainedMatch)
    {
        m_chainedMatch = chainedMatch;
    }

}
