namespace GladiatorManager
{
	/// <summary>
	/// Shared constants.
	/// </summary>
	public class Constants
	{
		/// <summary>
		/// Text keys of the stages of a chained match.
		/// </summary>
		public class StagesChainedMatchStrings
		{
		}
	}
}
