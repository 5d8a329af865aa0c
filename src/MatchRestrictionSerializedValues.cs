/*
 * Abstract serializable restriction: subclasses evaluate IsMeetingRestriction, and Refresh
 * notifies any OnRefresh subscribers.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class MatchRestrictionSerializedValues 
{
	public delegate void RefreshHandler();
	public event RefreshHandler OnRefresh;
	
	public abstract void Initialize();
	public abstract bool IsMeetingRestriction();

	public virtual void Refresh()
	{
		if(OnRefresh != null)
			OnRefresh();
	}
}
