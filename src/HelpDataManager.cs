/*
 * Builds a HelpData from each Help element the first time GetInstance is called, and serves them
 * by id from then on. Each child of a Help element becomes one HelpNode page, and pages are added
 * in document order.
 */
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Holds the help panels read from Data/helpData, keyed by id; created on first use.
/// </summary>
public class HelpDataManager
{
	private static HelpDataManager _instance;

	private Dictionary<int, HelpData> _helpData;

	private HelpDataManager()
	{
		_helpData = new Dictionary<int, HelpData>();

		XmlNodeList nodes = XMLReaderUtils.GetMainNodes("Data/helpData", "Help");
		foreach (XmlNode node in nodes)
		{
			HelpData data = new HelpData();
			data._ID = int.Parse(node.Attributes["id"].Value);
			data._titleID = node.Attributes["title"].Value;
			// Pages keep the order of the child nodes, so the first child becomes page 0 for
			// GetHelpNode.
			foreach (XmlNode child in node.ChildNodes)
			{
				HelpNode helpNode = new HelpNode();
				helpNode._collection = child.Attributes["collection"].Value;
				helpNode._image = child.Attributes["image"].Value;
				helpNode._textID = child.Attributes["text"].Value;
				data.AddHelpNode(helpNode);
			}
			// A repeated id makes Dictionary.Add throw, and then the constructor fails and no
			// instance is stored.
			_helpData.Add(data._ID, data);
		}
	}

	public static HelpDataManager GetInstance()
	{
		if (_instance == null)
		{
			_instance = new HelpDataManager();
		}
		return _instance;
	}

	public int CountHelpData()
	{
		return _helpData.Count;
	}

	/// <summary>
	/// Returns null for an unknown id.
	/// </summary>
	public HelpData GetHelpData(int id)
	{
		if (!_helpData.ContainsKey(id))
		{
			return null;
		}
		return _helpData[id];
	}
}
