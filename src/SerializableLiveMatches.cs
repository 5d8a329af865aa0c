/*
 * Base collection entry for live matches, holding a world map prefab path and a match type read
 * from JSON.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class SerializableLiveMatches : CollectionEntry
{
    #pragma warning disable CS0414

        [Newtonsoft.Json.JsonIgnore]
        [TextArea]
        [SerializeField]
        private string m_developerNotes;

        [Newtonsoft.Json.JsonProperty]
        [SerializeField]
        private string m_worldMapPrefabPath;

        /// <summary>
        /// Without SerializeField, Unity does not serialize this private field, so it is set only
        /// from JSON or by SetMatchesType.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        LiveMatchesType m_securityLiveMatchType;

    #pragma warning restore CS0414

        public string GetId()
    {
        return id;
    }
    
    public string GetWorldMapPrefabPath()
    {
        return m_worldMapPrefabPath;
    }



    public void SetMatchesType( LiveMatchesType type)
    {
        m_securityLiveMatchType = type;
    }

    public LiveMatchesType GetMatchesType()
    {
        return m_securityLiveMatchType;
    }

}
