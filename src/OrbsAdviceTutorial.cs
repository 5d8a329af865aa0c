/// <summary>
/// Shows an advice dialog when the player owns at least one orb but has no sculptor building; stage
/// 1 ends it.
/// </summary>
public class OrbsAdviceTutorial : CityTutorial
{
    public Sculptor sculptor;
    private Sculptor cachedSculptor;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        if (!consumed)
        {           
            cachedSculptor = (Sculptor)CityManager.Instance.FindBuilding(UniqueBuildingTypes.SCULPTOR);

            // Both conditions must hold, so an existing sculptor means no advice even when orbs
            // are held.
            if (CheckIfAnyOrbAvailable() && cachedSculptor == null)
            {
                StartTutorial();
            }
        }
    }

    protected override void UpdateStages()
    {
        switch (CurrentStage)
        {
            case 0:
                {
                    GFFWindow.CloseAll();
                    ShowDialog(0);
                }
                break;
            case 1:
                {
                    EndTutorialModule();
                }
                break;
        }
    }

    /// <summary>
    /// True when any stored orb count is above zero; an empty collection yields false.
    /// </summary>
    protected bool CheckIfAnyOrbAvailable()
    {
        // The save holds a count for every colour and size, owned or not.
        return System.Linq.Enumerable.Any(GameFSM.gameData.orbs.Values, _quantity => _quantity > 0);
    }
}
