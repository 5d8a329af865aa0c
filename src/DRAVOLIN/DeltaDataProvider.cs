
namespace DRAVOLIN
{
	/// <summary>
	/// Hook for tuning a loot share before it is used. No tuning data ships with the game, so a
	/// share comes back as it went in.
	/// </summary>
	public static class DeltaDataProvider
	{
		public static float GetDeltaData(float _value)
		{
			return _value;
		}
	}
}
