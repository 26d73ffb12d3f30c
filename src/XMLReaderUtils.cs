using System.Xml;
using UnityEngine;

/// <summary>
/// Reads XML data shipped as TextAssets under Resources; a missing file gives an empty node list.
/// </summary>
public class XMLReaderUtils
{
	/// <summary>
	/// Every element named tagName in the Resources text asset at path.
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
			doc.LoadXml(asset.text);
		}
		return doc.GetElementsByTagName(tagName);
	}

	/// <summary>
	/// Same as GetMainNodes for files saved as UTF-8 with a byte order mark, which is skipped first.
	/// </summary>
	public static XmlNodeList GetMainNodesUtf8Xml(string path, string tagName)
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
}
