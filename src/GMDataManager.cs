using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Tuning numbers of the game, read once from Data/gameConstants (GameConstant elements for the
/// funeral home, GraveyardConstant elements for the graveyard games), and the assistant table.
/// </summary>
public class GMDataManager
{
	private Dictionary<string, int> _gameConstants;
	private Dictionary<string, int> _graveyardConstants;
	
	public Dictionary<int, AssistantData> _assistantDatabase;
	
	public GMDataManager()
	{
		_gameConstants = LoadConstants("GameConstant");
		_graveyardConstants = LoadConstants("GraveyardConstant");
		_assistantDatabase = AssistantData.LoadDatabase();
	}
	
	// SINGLE INSTANCE
	private static GMDataManager SINGLE_INSTANCE = null;
	public static GMDataManager GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new GMDataManager();
		}
		return SINGLE_INSTANCE;
	}
	
	private Dictionary<string, int> LoadConstants(string tag)
	{
		Dictionary<string, int> constants = new Dictionary<string, int>();
		XmlNodeList nodes = XMLReaderUtils.GetMainNodes("Data/gameConstants", tag);
		for(int i = 0; i < nodes.Count; i++)
		{
			constants.Add(nodes[i].Attributes.GetNamedItem("name").Value, int.Parse(nodes[i].Attributes.GetNamedItem("value").Value));
		}
		return constants;
	}
	
	public int GetGameConstant(string name)
	{
		return _gameConstants[name];
	}
	
	public int GetGraveyardConstant(string name)
	{
		return _graveyardConstants[name];
	}
}
