/// <summary>
/// Residence for heroes, with all behavior inherited from TrainingBuilding.
/// </summary>
public class HeroResidence : TrainingBuilding {

	public HeroResidence() {}	

}
