using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// One cleansing level: the round length and the dirt items to clear from the corpse.
/// </summary>
public class CleaningGameData
{
	public float gameTime;
	public List<CleansingItemType> filthItems;

	/// <summary>
	/// Reads the Level element with the given id from the cleaning data file.
	/// </summary>
	public void Load(int levelID)
	{
		filthItems = new List<CleansingItemType>();

		XmlNode node = XMLReaderUtils.GetLevelNode("Data/MicrogameData/cleaningData", levelID);
		if (node == null) return;

		gameTime = float.Parse(node.Attributes["gameTime"].Value, CultureInfo.InvariantCulture);
		foreach (string item in node.Attributes["filth"].Value.Split(','))
		{
			filthItems.Add((CleansingItemType)System.Enum.Parse(typeof(CleansingItemType), item.Trim()));
		}
	}
}
