using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// One feeding level: the round length, the food asked for on each plate spot and the dish in each
/// menu slot. NONE leaves a spot or slot empty and hidden.
/// </summary>
public class FeedingGameData
{
	public float gameTime;
	public Dictionary<FoodItemPos, FoodItemType> foodsOnPlate;
	public Dictionary<FoodMenuItemPos, FoodItemType> foodsOnMenu;

	/// <summary>
	/// Reads the Level element with the given id from the feeding data file.
	/// </summary>
	public void Load(int levelID)
	{
		foodsOnPlate = new Dictionary<FoodItemPos, FoodItemType>();
		foodsOnMenu = new Dictionary<FoodMenuItemPos, FoodItemType>();

		XmlNode node = XMLReaderUtils.GetLevelNode("Data/MicrogameData/feedingData", levelID);
		if (node == null) return;

		gameTime = float.Parse(node.Attributes["gameTime"].Value, CultureInfo.InvariantCulture);
		foreach (XmlNode child in node.ChildNodes)
		{
			FoodItemType food = (FoodItemType)System.Enum.Parse(typeof(FoodItemType), child.Attributes["food"].Value);
			if (child.Name == "Plate")
			{
				foodsOnPlate.Add((FoodItemPos)System.Enum.Parse(typeof(FoodItemPos), child.Attributes["pos"].Value), food);
			}
			else if (child.Name == "Menu")
			{
				foodsOnMenu.Add((FoodMenuItemPos)System.Enum.Parse(typeof(FoodMenuItemPos), child.Attributes["pos"].Value), food);
			}
		}
	}
}
