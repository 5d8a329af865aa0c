using UnityEngine;
using System;

/// <summary>
/// Base class for gameplay entities
/// </summary>
public abstract class AbstractEntity : MonoBehaviour
{
	/// <summary>
	/// Gets the max actives tasks.
	/// </summary>
	/// <returns>The max actives tasks.</returns>
	public abstract int GetMaxActivesTasks();

	/// <summary>
	/// Gets the identifier.
	/// </summary>
	/// <returns>The identifier.</returns>
	public abstract String GetId();

}
