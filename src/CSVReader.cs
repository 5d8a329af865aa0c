using System.Collections.Generic;
using System.Text;

/// <summary>
/// Reads comma-separated text: fields in double quotes may hold commas, line breaks and doubled
/// quotes (""), and lines may end in \n or \r\n.
/// </summary>
public static class CSVReader
{
	/// <summary>
	/// Reads the table from line _startIndexCSV on (earlier lines are skipped). With
	/// _keysAreRows each line is one entry: its first cell is the key and the other cells are the
	/// values. Otherwise the first line read holds the keys, one per column, and every later line
	/// gives one value to each column, so each key's values are its column from top to bottom
	/// (a short line gives empty values). Cells with an empty key are dropped; a repeated key
	/// keeps its last entry.
	/// </summary>
	public static Dictionary<string, string[]> SplitCsvDictionary(string _text, int _startIndexCSV, bool _keysAreRows)
	{
		Dictionary<string, string[]> result = new Dictionary<string, string[]>();
		List<string[]> lines = SplitCsvLines(_text);
		if (_startIndexCSV < 0)
		{
			_startIndexCSV = 0;
		}

		if (_keysAreRows)
		{
			for (int i = _startIndexCSV; i < lines.Count; i++)
			{
				string[] line = lines[i];
				if (string.IsNullOrEmpty(line[0]))
				{
					continue;
				}
				string[] values = new string[line.Length - 1];
				System.Array.Copy(line, 1, values, 0, values.Length);
				result[line[0]] = values;
			}
		}
		else if (_startIndexCSV < lines.Count)
		{
			string[] keys = lines[_startIndexCSV];
			int valueCount = lines.Count - _startIndexCSV - 1;
			for (int column = 0; column < keys.Length; column++)
			{
				if (string.IsNullOrEmpty(keys[column]))
				{
					continue;
				}
				string[] values = new string[valueCount];
				for (int row = 0; row < valueCount; row++)
				{
					string[] line = lines[_startIndexCSV + 1 + row];
					values[row] = column < line.Length ? line[column] : string.Empty;
				}
				result[keys[column]] = values;
			}
		}
		return result;
	}

	/// <summary>Splits the text into lines of cells. A blank last line is not returned.</summary>
	private static List<string[]> SplitCsvLines(string _text)
	{
		List<string[]> lines = new List<string[]>();
		List<string> cells = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool inQuotes = false;
		bool lineHasContent = false;
		string text = _text ?? string.Empty;

		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (inQuotes)
			{
				if (c == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"')
					{
						cell.Append('"');
						i++;
					}
					else
					{
						inQuotes = false;
					}
				}
				else
				{
					cell.Append(c);
				}
				continue;
			}

			switch (c)
			{
				case '"':
					inQuotes = true;
					lineHasContent = true;
					break;
				case ',':
					cells.Add(cell.ToString());
					cell.Length = 0;
					lineHasContent = true;
					break;
				case '\r':
					break;
				case '\n':
					cells.Add(cell.ToString());
					cell.Length = 0;
					lines.Add(cells.ToArray());
					cells.Clear();
					lineHasContent = false;
					break;
				default:
					cell.Append(c);
					lineHasContent = true;
					break;
			}
		}

		if (lineHasContent)
		{
			cells.Add(cell.ToString());
			lines.Add(cells.ToArray());
		}
		return lines;
	}
}
