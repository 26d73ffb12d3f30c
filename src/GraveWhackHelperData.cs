using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Chances of the grave helper per town: each extra prompt count maps to the lowest roll (0-99)
/// that reaches it, kept in ascending order of count.
/// </summary>
public class GraveWhackHelperData
{
	private SortedDictionary<int, int> _chances;

	public SortedDictionary<int, int> Chances
	{
		get { return _chances; }
	}

	/// <summary>
	/// Reads the Town element with the given id from the helper data file.
	/// </summary>
	public void Load(int townID)
	{
		_chances = new SortedDictionary<int, int>();

		XmlNodeList nodes = XMLReaderUtils.GetMainNodes("Data/MicrogameData/graveWhackHelperData", "Town");
		foreach (XmlNode node in nodes)
		{
			if (int.Parse(node.Attributes["id"].Value) != townID)
			{
				continue;
			}

			foreach (XmlNode child in node.ChildNodes)
			{
				_chances.Add(int.Parse(child.Attributes["helps"].Value), int.Parse(child.Attributes["roll"].Value));
			}
			return;
		}
		Debug.LogError("No grave helper data for town " + townID);
	}
}
