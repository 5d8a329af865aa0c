/*
 * Looks up a model path by visual fighter name in a serialized array of bundles.
 */
using UnityEngine;

public class VisualModelsExtension : MonoBehaviour {

    [System.Serializable]
    public class VisualBundle{
        public string visualFighter;
        public string modelPath;

        public VisualBundle(){

        }

        public VisualBundle(string _fighter, string _model){
            visualFighter = _fighter;
            modelPath = _model;
        }
    }

    public VisualBundle[] models;

    public string GetModel(string _visualFighter) {
        string modelPath = string.Empty;
        // The comparison is an exact, case-sensitive string match. The first matching bundle wins,
        // and no match returns an empty string.
        foreach (VisualBundle bundle in models) {
            if (_visualFighter == bundle.visualFighter) {
                modelPath = bundle.modelPath;
                break;
            }
        }
        return modelPath;
    }
}
