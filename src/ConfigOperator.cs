using System;
using System.Collections.Generic;

/// <summary>
/// A key=value text map. Lines that are empty or start with "//" are skipped.
/// </summary>
public class ConfigOperator
{
	private Dictionary<string, string> m_values = new Dictionary<string, string>();

	/// <summary>
	/// Adds the text's keys; clear drops the keys read before.
	/// </summary>
	public void Read(string text, bool clear)
	{
		if (clear)
			m_values.Clear();
		foreach (string line in ReadLines(text))
		{
			int split = line.IndexOf('=');
			if (split > 0)
				m_values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
		}
	}

	/// <summary>
	/// The value of the key; empty when there is none.
	/// </summary>
	public string GetStringValue(string key)
	{
		string value;
		return m_values.TryGetValue(key, out value) ? value : string.Empty;
	}

	/// <summary>
	/// Each line as its fields, split on any of the separators with empty fields dropped.
	/// </summary>
	public List<string[]> ReadTextTable(string text, string[] separators)
	{
		List<string[]> rows = new List<string[]>();
		foreach (string line in ReadLines(text))
			rows.Add(line.Split(separators, StringSplitOptions.RemoveEmptyEntries));
		return rows;
	}

	/// <summary>
	/// Sets the key's value in memory; the comment is not kept.
	/// </summary>
	public void Write(string key, string value, string comment)
	{
		m_values[key] = value;
	}

	public void Dispose()
	{
		m_values.Clear();
	}

	private static IEnumerable<string> ReadLines(string text)
	{
		foreach (string raw in text.Split('\n'))
		{
			string line = raw.Trim();
			if (line.Length > 0 && !line.StartsWith("//"))
				yield return line;
		}
	}
}
