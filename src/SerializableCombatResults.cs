/// <summary>
/// Results of a played mission as the mission window reads them: a view of the campaign's saved
/// result data (null when the mission was never played).
/// </summary>
[System.Serializable]
public class SerializableCombatResults
{
	/// <summary>
	/// Stars earned (0 to 3).
	/// </summary>
	public int stars;

	public static implicit operator SerializableCombatResults(GameProgress.CampaignResultData _data)
	{
		if (_data == null)
		{
			return null;
		}

		SerializableCombatResults results = new SerializableCombatResults();
		results.stars = _data.stars;
		return results;
	}
}
