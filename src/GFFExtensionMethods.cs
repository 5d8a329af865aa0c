using System;
using Zalrinix.Hexagons;
using UnityEngine;
using GameSparks.Core;

public static class GFFExtensionMethods
{
	public static Vector3 Position3D(this HexCoord _hex)
	{
		// Maps the hex's 2D position onto the XZ ground plane at y = 0.
		Vector2 pos = _hex.Position();
		return new Vector3(pos.x, 0, pos.y);
	}

	public static DateTime FromUnixTime(this long unixTime)
	{
		// Reads the value as seconds since the UTC epoch.
		DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return epoch.AddSeconds(unixTime);
	}

	public static long ToUnixTime(this DateTime date)
	{
		var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// Returns milliseconds since the UTC epoch.
		return Convert.ToInt64((date - epoch).TotalMilliseconds);
	}
	
	/// <summary>
	/// Returns an integer value for a node in the GSData.
	/// Can return null if the given <c>key</c> is not found. If the value
	/// cannot be cast to a integer then the fallback will be returned.
	/// </summary>
	/// <returns>The int value if found, the fallback otherwise.</returns>
	/// <param name="key">The key.</param>
	public static int? GetIntSafe(this GSData data, string key, int? fallback = 0)
	{
		if(data == null)
		{
			return fallback;
		}
		// A missing key reads as 0 for the range check, so it reaches GetInt.
		float unsafeFloatValue = data.GetFloat(key) ?? 0f;

		const float INT_MAX_VALUE = int.MaxValue;
		const float INT_MIN_VALUE = int.MinValue;

		// NaN and out-of-range values return the fallback and are reported to the online manager
		// when it exists.
		if(!float.IsNaN(unsafeFloatValue) && unsafeFloatValue >= INT_MIN_VALUE && unsafeFloatValue <= INT_MAX_VALUE)
		{
			return data.GetInt(key);
		}
		else
		{
			string msg = string.Format("Bad GSData value detected for key {0}:{1}", key, unsafeFloatValue);
			
			if(GFFOnlineManager.Instance != null)
			{
				GFFOnlineManager.Instance.SendDebugLog(msg);
			}
			
			return fallback;
		}
	}

	/// <summary>
	/// Returns a long value for a node in the GSData.
	/// Can return null if the given <c>key</c> is not found. If the value
	/// cannot be cast to a long then the fallback will be returned.
	/// </summary>
	/// <returns>The long value if found, the fallback otherwise.</returns>
	/// <param name="key">The key.</param>
	public static long? GetLongSafe(this GSData data, string key, long? fallback = 0)
	{
		if(data == null)
		{
			return fallback;
		}

		// A missing key reads as 0 for the range check, so it reaches GetLong.
		float unsafeFloatValue = data.GetFloat(key) ?? 0f;

		const float LONG_MAX_VALUE = long.MaxValue;
		const float LONG_MIN_VALUE = long.MinValue;

		if(!float.IsNaN(unsafeFloatValue) && unsafeFloatValue >= LONG_MIN_VALUE && unsafeFloatValue <= LONG_MAX_VALUE)
		{
			return data.GetLong(key);
		}
		else
		{
			string msg = string.Format("Bad GSData value detected for key {0}:{1}", key, unsafeFloatValue);
			
			if(GFFOnlineManager.Instance != null)
			{
				GFFOnlineManager.Instance.SendDebugLog(msg);
			}
			
			return fallback;
		}
	}

}
