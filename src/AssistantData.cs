using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Fixed data of one assistant: its id and the in-game image of each of its body parts, read from
/// Data/assistantData.
/// </summary>
public class AssistantData
{
	public int _ID;
	public string _name;
	public string[] _partImages = new string[5];

	public string GetIngameImageName(AssistantPart part)
	{
		return _partImages[(int)part];
	}

	/// <summary>
	/// Reads every Assistant element of Data/assistantData into a table keyed by id.
	/// </summary>
	public static Dictionary<int, AssistantData> LoadDatabase()
	{
		Dictionary<int, AssistantData> database = new Dictionary<int, AssistantData>();
		XmlNodeList nodes = XMLReaderUtils.GetMainNodesUtf8Xml("Data/assistantData", "AssistantData");
		if (nodes.Count == 0)
		{
			Debug.Log("Loading of file AssistantData was cancelled, no nodes seen.");
			return database;
		}
		foreach (XmlNode node in nodes[0].ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
			{
				continue;
			}
			AssistantData data = new AssistantData();
			data._ID = int.Parse(node.Attributes.GetNamedItem("id").Value);
			data._name = node.Attributes.GetNamedItem("name").Value;
			string[] parts = node.Attributes.GetNamedItem("parts").Value.Split(',');
			for (int i = 0; i < data._partImages.Length; i++)
			{
				data._partImages[i] = parts[i].Trim();
			}
			database.Add(data._ID, data);
		}
		return database;
	}
}
