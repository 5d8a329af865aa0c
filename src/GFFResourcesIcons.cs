/*
 * Serializable ResourcesIcons for ResourceTypes with no members of its own.
 */
using System;
using ElmeNex;
using Selsavel;

[Serializable]
public class GFFResourcesIcons : ResourcesIcons<ResourceTypes>
{
}
