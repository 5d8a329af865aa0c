/// <summary>
/// A content panel whose Initialize does nothing, not even store the window.
/// </summary>
public class ClanWindowInfoContent : ClanWindowBaseContent
{

    public override void Initialize(ClanWindow _mainWindow)
    {
    }
}
