using System.Xml;

/// <summary>
/// One town of the map: its id and the ids of its levels in play order.
/// </summary>
public class TownData
{
	public int _ID;
	/// <summary>
	/// Level ids; the position in this list is the level index saved on the profile.
	/// </summary>
	public int[] _levelList;
	
	public TownData(XmlNode node)
	{
		_ID = int.Parse(node.Attributes.GetNamedItem("id").Value);
		
		string[] levels = node.Attributes.GetNamedItem("levels").Value.Split(',');
		_levelList = new int[levels.Length];
		for(int i = 0; i < levels.Length; i++)
		{
			_levelList[i] = int.Parse(levels[i]);
		}
	}
}
