/// <summary>
/// Clan perks, each improving one thing while the clan has it.
/// </summary>
public enum PerkType
{
	TRAINING_TIME,
	HEALING,
	MAXHEALREGEN,
	MAX_ORBS_PETITION,
	MAX_DONATION_ORBS,
	DONATION_ORBS_TIME
}
