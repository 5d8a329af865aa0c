/// <summary>
/// Why a shard request failed, or None.
/// </summary>
public enum MultiplayerErrorType
{
	None,
	NoShard,
	SeasonEnded,
	Unknown
}
