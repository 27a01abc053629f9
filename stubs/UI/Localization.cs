// Stand-in for the UI toolkit's localization: a table of keys and one column per language, read
// from the project's Resources/Localization.csv in the output folder; UILocalize keeps a label in
// the current language.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class Localization
{
	private static string[] languages;

	private static Dictionary<string, string[]> table;

	private static string currentLanguage;

	public static string[] knownLanguages
	{
		get
		{
			Load();
			return languages;
		}
	}

	/// <summary>
	/// The current language's column name; one the table lacks is refused with a warning.
	/// </summary>
	public static string language
	{
		get
		{
			Load();
			return currentLanguage;
		}
		set
		{
			Load();
			if(Array.IndexOf(languages, value) < 0)
			{
				Debug.LogWarning("Localization: no language " + value);
				return;
			}
			currentLanguage = value;
		}
	}

	/// <summary>
	/// The key's text in the current language, or the key itself when the table lacks it.
	/// </summary>
	public static string Get(string key)
	{
		Load();
		string[] row;
		int column = Array.IndexOf(languages, currentLanguage);
		if(key != null && table.TryGetValue(key, out row) && column < row.Length && row[column].Length > 0)
		{
			return row[column];
		}
		return key;
	}

	private static void Load()
	{
		if(table != null)
		{
			return;
		}
		table = new Dictionary<string, string[]>();
		languages = new string[0];
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.csv");
		if(!File.Exists(file))
		{
			return;
		}
		List<List<string>> rows = ParseCsv(File.ReadAllText(file));
		languages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
		currentLanguage = languages.Length > 0 ? languages[0] : null;
		for(int i = 1; i < rows.Count; i++)
		{
			if(rows[i].Count > 1)
			{
				table[rows[i][0]] = rows[i].GetRange(1, rows[i].Count - 1).ToArray();
			}
		}
	}

	private static List<List<string>> ParseCsv(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for(int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if(quoted)
			{
				if(c == '"' && i + 1 < text.Length && text[i + 1] == '"')
				{
					field.Append('"');
					i++;
				}
				else if(c == '"')
				{
					quoted = false;
				}
				else
				{
					field.Append(c);
				}
			}
			else if(c == '"')
			{
				quoted = true;
			}
			else if(c == ',')
			{
				row.Add(field.ToString());
				field.Clear();
			}
			else if(c == '\n')
			{
				row.Add(field.ToString().TrimEnd('\r'));
				field.Clear();
				rows.Add(row);
				row = new List<string>();
			}
			else
			{
				field.Append(c);
			}
		}
		if(field.Length > 0 || row.Count > 0)
		{
			row.Add(field.ToString());
			rows.Add(row);
		}
		return rows;
	}
}

/// <summary>
/// Keeps its label's text at the key's text in the current language.
/// </summary>
public class UILocalize : MonoBehaviour
{
	public string key;

	private string shownLanguage;

	private void Start()
	{
		this.Update();
	}

	private void Update()
	{
		if(this.shownLanguage != Localization.language)
		{
			this.shownLanguage = Localization.language;
			this.GetComponent<UILabel>().text = Localization.Get(this.key);
		}
	}
}
