/*
 * Caps hired gladiators per building level. Indexes outside maxGladiatorsAllowed yield 0, and
 * GetMaxCapacity reads the top level's entry.
 */
using UnityEngine;

public class GladiatorResidence : Building
{	
	public static int AVAILABLE_GLADIATORS_TO_HIRE = 3;
	public int[] maxGladiatorsAllowed; 
	
	protected override void Start () 
	{
		base.Start ();
	}
	
	public int GetMaxGladiatorsAllowed(int _level)
	{
		if (_level >= maxGladiatorsAllowed.Length || _level < 0)
		{
			return 0;
		}
		
		return maxGladiatorsAllowed[_level]; 
	}
	
	public int GetMaxGladiatorsAllowed()
	{		
		return GetMaxGladiatorsAllowed(GetLevel()-1);
	}	

	public int GetMaxCapacity()
	{
		return GetMaxGladiatorsAllowed(maxGladiatorsAllowed.Length-1);
	}


}
