// Stand-in for NGUI's Localization: the text for a key from the key file Localization.txt in the resources folder, else the key itself.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Reads Resources/Localization.txt once per language. Either NGUI's CSV form, whose first row is
/// "KEY" and the language names (the column of the current language is used, else the first), or
/// plain "key,text" rows. Quoted fields may hold commas, doubled quotes and line breaks; "\n" in a
/// text is a line break.
/// </summary>
public static class Localization
{
	static string mLanguage = "English";
	static Dictionary<string, string> mTexts;

	public static string language
	{
		get { return mLanguage; }
		set { if (mLanguage != value) { mLanguage = value; mTexts = null; } }
	}

	public static string Get(string key)
	{
		if (mTexts == null) mTexts = Load();
		string text;
		return key != null && mTexts.TryGetValue(key, out text) ? text : key;
	}

	static Dictionary<string, string> Load()
	{
		var texts = new Dictionary<string, string>();
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset == null) return texts;
		List<List<string>> rows = ReadCsv(asset.text);
		int column = 1, first = 0;
		if (rows.Count > 0 && rows[0].Count > 0 && rows[0][0] == "KEY")
		{
			int found = rows[0].IndexOf(mLanguage);
			if (found > 0) column = found;
			first = 1;
		}
		for (int i = first; i < rows.Count; ++i)
		{
			List<string> row = rows[i];
			if (row.Count > column && row[0].Length > 0) texts[row[0]] = row[column].Replace("\\n", "\n");
		}
		return texts;
	}

	static List<List<string>> ReadCsv(string text)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; ++i)
		{
			char ch = text[i];
			if (quoted)
			{
				if (ch != '"') field.Append(ch);
				else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); ++i; }
				else quoted = false;
			}
			else if (ch == '"') quoted = true;
			else if (ch == ',') { row.Add(field.ToString()); field.Clear(); }
			else if (ch == '\n' || ch == '\r')
			{
				if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') ++i;
				row.Add(field.ToString()); field.Clear();
				rows.Add(row); row = new List<string>();
			}
			else field.Append(ch);
		}
		row.Add(field.ToString());
		rows.Add(row);
		return rows;
	}
}
