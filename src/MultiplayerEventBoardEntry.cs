/// <summary>
/// Server-side description of an event. MultiplayerEvent copies these values over its asset
/// defaults when the ids match.
/// </summary>
public class MultiplayerEventBoardEntry : CollectionEntry
{
  /// <summary>
  /// Date strings are parsed with DateTime.TryParse. An empty or unparseable value counts as unset.
  /// </summary>
  public string previewDate;
 public string startDate;
 public string endDate;
 public string eventType;
  public string password; // Needed password to participate in the event.
  public string gpsCoordinates; // Players must be located in this place in order to participate in the event.
  public int gpsRadius; // Distance in meters from gpscordinates.
  public string titleKey; // Title of the event.
  public string descriptionKey; // Description of the event (in html format).

  public string startTableId;

  public string fixedRewardsTableId;

  public string eventNameForMatchmaking;
  public string eventNameForScores;
  public string eventNameForLocalScores; //MATCH_SEARCH_TOURNAMENT

  public string posterUrl;

  //Multiplayer asset
  public int combatsLimit = 0;
  public float secondsToAttackSamePlayer; //seconds

  public float healthLostMultiplier = 1.0f;
  public float fameMultiplier = 1.0f;
  public float expMultiplier = 1.0f;
  public float shieldMultiplier = 1.0f;
  public bool ignoreOnlinePlayersForMatchmaking = true;
}
