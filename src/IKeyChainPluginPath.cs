// this is an "empty" ScriptableObject that we can use to locate the
// actual plugin
using UnityEngine;


/// <summary>
/// Declares no members, so an instance holds only what ScriptableObject provides.
/// </summary>
public class IKeyChainPluginPath : ScriptableObject
{

}
