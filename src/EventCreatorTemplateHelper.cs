/*
 * Asset holding named stage templates; each pairs a difficulty string with a chained-match stage
 * created fresh per template.
 */
using System;
using UnityEngine;

public class EventCreatorTemplateHelper : ScriptableObject
{
    public StageTemplate[] stageTemplates;
    [System.Serializable]
    public class StageTemplate
    {
        public string name;
        public string difficulty;
        public SerializableChainedMatch.Stage stage = new SerializableChainedMatch.Stage();
    }

}
