using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// Button looks by ID, read once from Resources "Data/buttonData"; the entry with id "DEFAULT" serves
/// buttons without an ID. The data names sprites of the shared buttons collection
/// ("SpriteCollections/buttons"), which every Button draws from; they are turned into its sprite ids.
/// </summary>
public class ButtonDataManager
{
	private const string DEFAULT_ID = "DEFAULT";
	private const string COLLECTION = "SpriteCollections/buttons";
	private Dictionary<string, ButtonData> _buttonDatabase = new Dictionary<string, ButtonData>();

	private ButtonDataManager()
	{
		tk2dSpriteCollectionData collection = PrefabManager.GetInstance().GetPrefab(COLLECTION + "_Data/data").GetComponent<tk2dSpriteCollectionData>();
		XmlNodeList nodes = XMLReaderUtils.GetMainNodes("Data/buttonData", "Button");
		foreach (XmlNode node in nodes)
		{
			ButtonData data = new ButtonData();
			data._ID = node.Attributes.GetNamedItem("id").Value;
			data._normalSpriteId = collection.GetSpriteIdByName(node.Attributes.GetNamedItem("normal").Value);
			data._hoverSpriteId = collection.GetSpriteIdByName(node.Attributes.GetNamedItem("hover").Value);
			data._clickSpriteID = collection.GetSpriteIdByName(node.Attributes.GetNamedItem("click").Value);
			data._hoverScale = float.Parse(node.Attributes.GetNamedItem("hoverScale").Value, CultureInfo.InvariantCulture);
			_buttonDatabase[data._ID] = data;
		}
	}

	private static ButtonDataManager SINGLE_INSTANCE = null;
	public static ButtonDataManager GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new ButtonDataManager();
		}
		return SINGLE_INSTANCE;
	}

	/// <summary>
	/// Null for an unknown ID.
	/// </summary>
	public ButtonData GetButtonData(string id)
	{
		if (id != null && _buttonDatabase.ContainsKey(id))
		{
			return _buttonDatabase[id];
		}
		return null;
	}

	public ButtonData GetDefaultButtonData()
	{
		return GetButtonData(DEFAULT_ID);
	}
}
