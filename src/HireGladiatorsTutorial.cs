/// <summary>
/// Overrides UpdateStages with an empty body, so no stage does anything here.
/// </summary>
public class HireGladiatorsTutorial : BuildingsCompletedTutorial
{
    #region Variables

    #endregion

    #region Functions

    #endregion

    #region Virtual Functions
    protected override void UpdateStages()
    {
    }
    #endregion
}
