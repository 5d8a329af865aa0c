// Stand-in for the UnbiasedTime plug-in (UnbiasedTime): a clock that the device user cannot set; here it is the
// machine's UTC clock.
using System;
using UnityEngine;

public class UnbiasedTime : MonoBehaviour
{
	public DateTime UtcNow()
	{
		return DateTime.UtcNow;
	}
}
