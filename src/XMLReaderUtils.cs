using System.Xml;
using UnityEngine;

/// <summary>
/// Reads XML data shipped as TextAssets under Resources; a missing file gives an empty node list.
/// </summary>
public class XMLReaderUtils
{
	/// <summary>
	/// Every element named tagName in the Resources text asset at path (a leading UTF-8 byte order mark is skipped).
	/// </summary>
	public static XmlNodeList GetMainNodes(string path, string tagName)
	{
		XmlDocument doc = new XmlDocument();
		TextAsset asset = Resources.Load(path) as TextAsset;
		if (asset == null)
		{
			Debug.Log("XML file not found: " + path);
		}
		else
		{
			doc.LoadXml(asset.text.TrimStart('\uFEFF'));
		}
		return doc.GetElementsByTagName(tagName);
	}

	public static XmlNodeList GetMainNodesUtf8Xml(string path, string tagName)
	{
		return GetMainNodes(path, tagName);
	}

	/// <summary>
	/// The Level element with the given id in the data file at path; null, with an error logged, when there is none.
	/// </summary>
	public static XmlNode GetLevelNode(string path, int levelID)
	{
		foreach (XmlNode node in GetMainNodes(path, "Level"))
		{
			if (int.Parse(node.Attributes["id"].Value) == levelID)
			{
				return node;
			}
		}
		Debug.LogError("No level " + levelID + " in " + path);
		return null;
	}
}
