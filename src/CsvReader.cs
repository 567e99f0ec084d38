using System.Collections.Generic;
using System.Text;

/// <summary>
/// Reads the comma-separated data files.
/// </summary>
public static class CsvReader
{
	// Splits a CSV text into a grid indexed [column, row]. Row 0 is the header line. The grid is one column wider
	// and one row taller than the data, cells missing from a line are null. A field may be quoted ("" inside the
	// quotes stands for one quote, and commas and line breaks are kept); values are not trimmed and carry no '\r'.
	// The empty lines at the end of the text make no row.
	public static string[,] SplitCsvGrid(string csvText)
	{
		List<List<string>> lines = new List<List<string>>();
		List<string> line = new List<string>();
		StringBuilder field = new StringBuilder();
		bool inQuotes = false;
		bool lineStarted = false;

		for (int i = 0; i < csvText.Length; i++)
		{
			char c = csvText[i];

			if (inQuotes)
			{
				if (c == '"' && i + 1 < csvText.Length && csvText[i + 1] == '"')
				{
					field.Append('"');
					i++;
				}
				else if (c == '"')
				{
					inQuotes = false;
				}
				else if (c != '\r')
				{
					field.Append(c);
				}
			}
			else if (c == '"')
			{
				inQuotes = true;
				lineStarted = true;
			}
			else if (c == ',')
			{
				line.Add(field.ToString());
				field.Length = 0;
				lineStarted = true;
			}
			else if (c == '\n')
			{
				if (lineStarted)
				{
					line.Add(field.ToString());
				}
				lines.Add(line);
				line = new List<string>();
				field.Length = 0;
				lineStarted = false;
			}
			else if (c != '\r')
			{
				field.Append(c);
				lineStarted = true;
			}
		}

		if (lineStarted)
		{
			line.Add(field.ToString());
		}
		lines.Add(line);

		// the empty lines at the end (a trailing line break) are not rows
		while (lines.Count > 0 && lines[lines.Count - 1].Count == 0)
		{
			lines.RemoveAt(lines.Count - 1);
		}

		int width = 0;
		foreach (List<string> cells in lines)
		{
			width = System.Math.Max(width, cells.Count);
		}

		string[,] grid = new string[width + 1, lines.Count + 1];
		for (int row = 0; row < lines.Count; row++)
		{
			for (int column = 0; column < lines[row].Count; column++)
			{
				grid[column, row] = lines[row][column];
			}
		}

		return grid;
	}
}
