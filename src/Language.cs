using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Looks up display text by key in the language table (Resources "Data/language", one Text element
/// per key). An unknown key is returned as it is; with DISPLAY_LANGUAGE_ID on, every key is.
/// </summary>
public class Language
{
	private static Dictionary<string, string> _table = null;

	public static string Get(string key)
	{
		if (_table == null)
		{
			Load();
		}
		if (GlobalVariables.DISPLAY_LANGUAGE_ID || key == null || !_table.ContainsKey(key))
		{
			return key;
		}
		return _table[key];
	}

	private static void Load()
	{
		_table = new Dictionary<string, string>();
		XmlNodeList nodes = XMLReaderUtils.GetMainNodesUtf8Xml("Data/language", "Text");
		foreach (XmlNode node in nodes)
		{
			// A key listed twice keeps its last text.
			_table[node.Attributes.GetNamedItem("id").Value] = node.InnerText;
		}
		Debug.Log("Language keys loaded: " + _table.Count);
	}
}
