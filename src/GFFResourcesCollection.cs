/*
 * Serializable ResourcesCollection for ResourceTypes whose two constructors only forward to the
 * base.
 */
using System;
using ElmeNex;
using Selsavel;

[Serializable]
public class GFFResourcesCollection : ResourcesCollection<ResourceTypes>
{
    public GFFResourcesCollection()
    {
    }

    public GFFResourcesCollection(ResourceTypes _type, int _cost) : base(_type, _cost)
    {
    }
}
