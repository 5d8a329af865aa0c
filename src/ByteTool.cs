using System;
using System.Text;

/// <summary>Conversions between bytes and their hex or Base64 text.</summary>
public static class ByteTool
{
	/// <summary>Two upper-case hex digits per byte, no separators.</summary>
	public static string BytesToHex(byte[] _bytes)
	{
		StringBuilder hex = new StringBuilder(_bytes.Length * 2);
		for (int i = 0; i < _bytes.Length; i++)
		{
			hex.Append(_bytes[i].ToString("X2"));
		}
		return hex.ToString();
	}

	/// <summary>Reads two hex digits per byte; either case is accepted.</summary>
	public static byte[] HexToBytes(string _hex)
	{
		byte[] bytes = new byte[_hex.Length / 2];
		for (int i = 0; i < bytes.Length; i++)
		{
			bytes[i] = Convert.ToByte(_hex.Substring(i * 2, 2), 16);
		}
		return bytes;
	}

	public static string BytesToBase64(byte[] _bytes)
	{
		return Convert.ToBase64String(_bytes);
	}

	public static byte[] Base64ToBytes(string _base64)
	{
		return Convert.FromBase64String(_base64);
	}
}
