
/// <summary>
/// How a save or an uploaded file is stored. None means "the game's current write mode"
/// (GameFSM.writeMode); Plain is UTF-8 JSON as is; Compressed is LZ4; CompressedAndEncrypted is
/// LZ4 and then encrypted with the game's password.
/// </summary>
public enum ConversionMode
{
	None,
	Plain,
	Compressed,
	CompressedAndEncrypted
}
