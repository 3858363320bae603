// Part of a plain stand-in of the NGUI plug-in: Localization, text looked up by key.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Text by key, read from the text asset <c>Resources/Localization</c> (a CSV file): the header
/// is <c>KEY,&lt;language&gt;,&lt;language&gt;...</c> and each further line holds a key and its
/// text in each language. Fields may be quoted ("a, b"), with "" for a quote inside. An empty
/// cell falls back to the first language (English). The file is read again whenever
/// <c>Resources</c> hands out a different asset (after an engine reset, for instance).
/// </summary>
public static class Localization
{
	static TextAsset mAsset;
	static string[] mLanguages = new string[0];
	static Dictionary<string, string[]> mRows = new Dictionary<string, string[]>();
	static string mLanguage;
	static int mColumn;

	/// <summary>The languages of the file's header, in column order.</summary>
	public static string[] knownLanguages
	{
		get
		{
			Load();
			return mLanguages;
		}
	}

	/// <summary>
	/// The language <see cref="Get"/> answers in: the first one until set. Setting a language the
	/// file does not have logs a warning and keeps the current one.
	/// </summary>
	public static string language
	{
		get
		{
			Load();
			return mLanguage;
		}
		set
		{
			Load();
			int column = System.Array.IndexOf(mLanguages, value);
			if (column < 0)
			{
				Debug.LogWarning("Localization: unknown language " + value);
				return;
			}
			mLanguage = value;
			mColumn = column;
		}
	}

	/// <summary>The text of <paramref name="key"/> in the current language, or the key itself when there is none.</summary>
	public static string Get(string key)
	{
		Load();
		string[] row;
		if (key == null || !mRows.TryGetValue(key, out row))
		{
			return key;
		}
		if (mColumn < row.Length && row[mColumn].Length > 0)
		{
			return row[mColumn];
		}
		return row.Length > 0 && row[0].Length > 0 ? row[0] : key;
	}

	/// <summary>Reads the file unless the asset is the one read last.</summary>
	static void Load()
	{
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (ReferenceEquals(asset, mAsset))
		{
			return;
		}
		mAsset = asset;
		mRows = new Dictionary<string, string[]>();
		mLanguages = new string[0];
		if (asset != null)
		{
			List<List<string>> lines = ParseCsv(asset.text);
			if (lines.Count > 0)
			{
				mLanguages = lines[0].GetRange(1, lines[0].Count - 1).ToArray();
			}
			for (int i = 1; i < lines.Count; ++i)
			{
				List<string> line = lines[i];
				if (line.Count > 1 && line[0].Length > 0)
				{
					mRows[line[0]] = line.GetRange(1, line.Count - 1).ToArray();
				}
			}
		}
		int column = mLanguage != null ? System.Array.IndexOf(mLanguages, mLanguage) : -1;
		mColumn = column >= 0 ? column : 0;
		mLanguage = mLanguages.Length > 0 ? mLanguages[mColumn] : null;
	}

	/// <summary>Splits CSV text into lines of fields; a quoted field may hold commas, line breaks and "" quotes.</summary>
	static List<List<string>> ParseCsv(string text)
	{
		List<List<string>> lines = new List<List<string>>();
		List<string> line = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"')
				{
					field.Append(c);
				}
				else if (i + 1 < text.Length && text[i + 1] == '"')
				{
					field.Append('"');
					++i;
				}
				else
				{
					quoted = false;
				}
			}
			else if (c == '"')
			{
				quoted = true;
			}
			else if (c == ',')
			{
				line.Add(field.ToString());
				field.Length = 0;
			}
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
				{
					++i;
				}
				line.Add(field.ToString());
				field.Length = 0;
				if (line.Count > 1 || line[0].Length > 0)
				{
					lines.Add(line);
				}
				line = new List<string>();
			}
			else
			{
				field.Append(c);
			}
		}
		line.Add(field.ToString());
		if (line.Count > 1 || line[0].Length > 0)
		{
			lines.Add(line);
		}
		return lines;
	}
}
