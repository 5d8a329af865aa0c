using K4os.Compression.LZ4;

/// <summary>
/// LZ4 compression of whole byte arrays. The compressed form carries its own length header, so
/// LZ4Decompress needs nothing but the bytes LZ4Compress returned.
/// </summary>
public static class DataCompressor
{
	public static byte[] LZ4Compress(byte[] _input)
	{
		return LZ4Pickler.Pickle(_input);
	}

	public static byte[] LZ4Decompress(byte[] _input)
	{
		return LZ4Pickler.Unpickle(_input);
	}
}
