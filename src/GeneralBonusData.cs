/// <summary>
/// Plain record of one bonus: its type, the reason it applies and its value.
/// </summary>
public class GeneralBonusData
{
    public BonusTypes bonusType;
    public GeneralBonusReason bonusReason;
    public float bonusValue;
}
