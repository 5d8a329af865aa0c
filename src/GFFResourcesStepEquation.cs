/*
 * Serializable ResourcesHCStepEquation subclass that adds no members.
 */
using System;
using ElmeNex;
using Selsavel;

[Serializable]
public class GFFResourcesStepEquation : ResourcesHCStepEquation
{
}
