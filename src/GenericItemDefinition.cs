/*
 * Per-item definition: name, description and lookup keys, slot type, and a model reference with
 * its load path.
 */
using System;
using UnityEngine;

public class GenericItemDefinition
{
    [Serializable]
    public class ObjectPath
    {
        public GameObject obj;
        public string path;
    }
    public ObjectPath model;

    public bool is2D;
    public string itemName;
    public string itemDescriptionKey;
    public string itemKey;
    public SlotType slotType;
}
