/*
 * Debug panel that converts between a comma-separated list of decimal byte values and hex or
 * Base64 text, using ByteTool for the encodings. Each button reads one text field and overwrites
 * another. The byte-list string is drawn in two rows, so both rows edit the same text.
 */
using System;
using System.Text;
using UnityEngine;

[ExecuteInEditMode]
public class ByteTest : MonoBehaviour
{
	private string hexStr = string.Empty;
	private string base64Str = string.Empty;
	private string bytesStr = string.Empty;

	void OnGUI()
	{
		int fontSize = GUI.skin.button.fontSize;
		// Font size scales with screen width from 18 at 1024 pixels, so a 2048-pixel-wide screen
		// gives 36; the size saved from the button skin is put back on both skins at the end.
		GUI.skin.button.fontSize = Mathf.RoundToInt(18f * Screen.width * 1f / 1024);
		GUI.skin.textField.fontSize = Mathf.RoundToInt(18f * Screen.width * 1f / 1024);

		int width = Screen.width;
		int height = Screen.height;
		// Each row is 4% of screen width tall, and rows and columns are separated by 1% of width,
		// so the layout keeps its proportions at any resolution.
		Rect rect = new Rect(width * 0.01f, width * 0.01f, width * 0.17f, width * 0.04f);
		float x = rect.x;
		if (GUI.Button(rect, "Bytes → Hex"))
		{
			hexStr = ByteTool.BytesToHex(StrToBytes(bytesStr));
		}
		rect.x += rect.width + width * 0.01f;
		bytesStr = GUI.TextField(rect, bytesStr);
		rect.x = x;
		rect.y += rect.height + width * 0.01f;
		if (GUI.Button(rect, "Hex → Bytes"))
		{
			bytesStr = BytesToStr(ByteTool.HexToBytes(hexStr));
		}
		rect.x += rect.width + width * 0.01f;
		hexStr = GUI.TextField(rect, hexStr);
		rect.x = x;
		rect.y += rect.height + width * 0.01f;
		if (GUI.Button(rect, "Bytes → Base64"))
		{
			base64Str = ByteTool.BytesToBase64(StrToBytes(bytesStr));
		}
		rect.x += rect.width + width * 0.01f;
		bytesStr = GUI.TextField(rect, bytesStr);
		rect.x = x;
		rect.y += rect.height + width * 0.01f;
		if (GUI.Button(rect, "Base64 → Bytes"))
		{
			bytesStr = BytesToStr(ByteTool.Base64ToBytes(base64Str));
		}
		rect.x += rect.width + width * 0.01f;
		base64Str = GUI.TextField(rect, base64Str);
		rect.x = x;

		GUI.skin.button.fontSize = fontSize;
		GUI.skin.textField.fontSize = fontSize;
	}

	private byte[] StrToBytes(string str)
	{
		// Each comma piece becomes one byte, and a piece that fails to parse is left as 0. For
		// example, "12, 300, x" gives 12, 0, 0, and an empty field gives a single zero byte.
		string[] tempStr = str.Split(',');
		byte[] bytes = new byte[tempStr.Length];
		for (int i = 0; i < bytes.Length; i++)
		{
			byte.TryParse(tempStr[i], out bytes[i]);
		}
		return bytes;
	}

	private string BytesToStr(byte[] bytes)
	{
		StringBuilder str = new StringBuilder();
		for (int i = 0; i < bytes.Length; i++)
		{
			str.Append(bytes[i]);
			// The ", " separator reads back through StrToBytes, because byte parsing accepts
			// surrounding spaces.
			if (i < bytes.Length - 1) str.Append(", ");
		}
		return str.ToString();
	}
}
