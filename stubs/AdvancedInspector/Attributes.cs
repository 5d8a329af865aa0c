// Stand-in for Advanced Inspector's attributes (AdvancedInspector.InspectAttribute, SeparatorAttribute): editor-only
// markers with no effect at run time. The game uses [Separator] in files that do not import AdvancedInspector, so that
// one is declared without a namespace.
using System;

namespace AdvancedInspector
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
	public class InspectAttribute : Attribute
	{
	}
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class SeparatorAttribute : Attribute
{
}
