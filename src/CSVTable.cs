using System;
using System.Collections.Generic;

public class CSVTable {
	public List<string> cols = new List<string>();
	public Dictionary<string, string[]> rows = new Dictionary<string, string[]>();
	public List<string[]> indexedRows = new List<string[]>();
	bool hasRowHeaders;

	protected CSVTable() {}

	/// <summary>
	/// The first line always supplies column names even when hasHeader is false; in that case it is
	/// parsed again as a data row.
	/// </summary>
	public static CSVTable Parse(String csv, bool hasHeader = false, bool hasRowHeaders = false) {
		// Splitting on '\n' alone leaves a trailing '\r' on the last field of each line in CRLF
		// files.
		var lines = csv.Split('\n');
		var table = new CSVTable();
		int rowStart = 0;
		
		// We'll always parse the columns
		table.cols.AddRange(ParseLine(lines[0]));
		
		// If we have a header, we'll start parsing on the 2nd line
		if (hasHeader) {
			rowStart = 1;
		}

		// Some files (I'm looking at you, language CSVs) have row headers as well. If we have them, we can remove it.
		if (hasRowHeaders) {
			table.cols.RemoveAt(0);
		}
		table.hasRowHeaders = hasRowHeaders;


		// Keys start at 2 for the first data row, so row keys are offset from indexedRows
		// positions; an empty line is skipped without using a key.
		int rowIndex = 1;
		for (int i = rowStart; i < lines.Length; i++) {
			var line = lines[i];
			if (String.IsNullOrEmpty(line)) {
				continue;
			}

			rowIndex++;

			var vals = ParseLine(lines[i]);
			if (hasRowHeaders) {
				// First value is a string that represents the row headers, we'll remove it and add references
				// to it using that string value rather then the index.
				string[] newVals = new string[vals.Length-1];
				Array.Copy(vals, 1, newVals, 0, newVals.Length);
				// A repeated row header overwrites the earlier row, but both stay in indexedRows.
				table.rows[vals[0]] = newVals;
			}
			else {
				table.rows[rowIndex.ToString()] = vals;
			}

			// indexedRows keeps the full line, so with row headers its column indexes are one
			// higher than cols.
			table.indexedRows.Add(vals);
		}

		return table;
	}

	static string[] ParseLine(string line) {
		// Quoted fields are not supported; a comma inside a value splits it.
		return line.Split(',');
	}

	public T GetValue<T>(int colIndex, int rowIndex) where T : IConvertible {
		string val = indexedRows[rowIndex][colIndex];
		if (String.IsNullOrEmpty(val)) {
			// Empty cells yield default(T), e.g. 0 for int, rather than an error.
			return default(T);
		}

		return (T)Convert.ChangeType(val, typeof(T));
	}

	public T GetValue<T>(String colKey, String rowKey) where T : IConvertible {
		// An unknown column gives -1 and the array access throws.
		var colIndex = this.cols.IndexOf(colKey);
		var row = this.rows[rowKey];
		var val = row[colIndex];

		if (String.IsNullOrEmpty(val)) {
			return default(T);
		}

		return (T)Convert.ChangeType(val, typeof(T));
	}

	public T GetValue<T>(String colKey, int rowIndex) where T : IConvertible {
		var colIndex = this.cols.IndexOf(colKey);
		// indexedRows keeps the row header, so a named column sits one further right there.
		if (hasRowHeaders && colIndex >= 0) {
			colIndex++;
		}
		var row = this.indexedRows[rowIndex];
		var val = row[colIndex];

		if (String.IsNullOrEmpty(val)) {
			return default(T);
		}

		return (T)Convert.ChangeType(val, typeof(T));
	}
}
