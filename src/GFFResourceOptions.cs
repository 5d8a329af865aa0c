/*
 * Serializable ResourcesOptions for ResourceTypes that adds no members.
 */
using System;
using ElmeNex;
using Selsavel;

[Serializable]
public class GFFResourceOptions : ResourcesOptions<ResourceTypes>
{
}
