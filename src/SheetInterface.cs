using System.Collections.Generic;

namespace box
{
	/// <summary>
	/// One sheet as tab-separated UTF-8 text: the first row holds the column labels, every other
	/// row is a value row whose cell 0 is its key. Value rows are numbered from 0, the label row
	/// not counted.
	/// </summary>
	public class SheetInterface
	{
		public readonly string name;

		string dump = string.Empty;
		List<string> labels = new List<string>();
		List<List<string>> rows = new List<List<string>>();

		public SheetInterface(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// The text the sheet was last loaded from, as SaveLocal writes it.
		/// </summary>
		public string Dump
		{
			get { return dump; }
		}

		/// <summary>
		/// Replaces the whole content. Line ends may be \n or \r\n; empty lines are skipped.
		/// </summary>
		public void Load(string text)
		{
			dump = text;
			labels = new List<string>();
			rows = new List<List<string>>();
			foreach (string line in text.Split('\n'))
			{
				string cleanLine = line.TrimEnd('\r');
				if (cleanLine.Length == 0)
				{
					continue;
				}
				List<string> cells = new List<string>(cleanLine.Split('\t'));
				if (labels.Count == 0)
				{
					labels = cells;
				}
				else
				{
					rows.Add(cells);
				}
			}
		}

		public int ValueRowsNumber
		{
			get { return rows.Count; }
		}

		public List<string> GetLabelRow()
		{
			return new List<string>(labels);
		}

		public List<string> GetValueRow(int row)
		{
			return new List<string>(rows[row]);
		}

		/// <summary>
		/// A row of -1, as RowIndexWithValue gives when nothing matches, or an unknown column
		/// throws.
		/// </summary>
		public string GetValue(int row, string column)
		{
			return rows[row][labels.IndexOf(column)];
		}

		public int RowIndexWithValue(string column, string value)
		{
			int columnIndex = labels.IndexOf(column);
			return rows.FindIndex(x => x[columnIndex] == value);
		}

		public List<int> RowIndicesWithValue(string column, string value)
		{
			int columnIndex = labels.IndexOf(column);
			List<int> indices = new List<int>();
			for (int i = 0; i < rows.Count; i++)
			{
				if (rows[i][columnIndex] == value)
				{
					indices.Add(i);
				}
			}
			return indices;
		}
	}
}
