using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A CSV table asset read as columns: each key is a column header and its values are the cells
/// below it, so index i is the i-th data row. The text is read from line startIndexCSV on, on
/// first use.
/// </summary>
public class CSVDictionary : ScriptableObject
{
	public TextAsset csv;
	public int startIndexCSV;

	private Dictionary<string, string[]> m_table;

	/// <summary>Number of values each key has (the data rows of the table).</summary>
	public int valuesLength
	{
		get
		{
			foreach (string[] values in Table.Values)
			{
				return values.Length;
			}
			return 0;
		}
	}

	/// <summary>The cell of column _key at row _index; a cell outside the table reads as empty.</summary>
	public string GetString(string _key, int _index)
	{
		string[] values;
		if (!Table.TryGetValue(_key, out values) || _index < 0 || _index >= values.Length)
		{
			return string.Empty;
		}
		return values[_index];
	}

	/// <summary>The cell as a number written with a dot for decimals; an empty cell is 0.</summary>
	public float GetFloat(string _key, int _index)
	{
		string value = GetString(_key, _index).Trim();
		return value.Length == 0 ? 0f : float.Parse(value, CultureInfo.InvariantCulture);
	}

	/// <summary>The cell as a whole number; an empty cell is 0.</summary>
	public int GetInt(string _key, int _index)
	{
		string value = GetString(_key, _index).Trim();
		return value.Length == 0 ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
	}

	private Dictionary<string, string[]> Table
	{
		get
		{
			if (m_table == null)
			{
				m_table = CSVReader.SplitCsvDictionary(csv != null ? csv.text : string.Empty, startIndexCSV, false);
			}
			return m_table;
		}
	}
}
