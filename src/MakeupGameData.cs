using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// One makeup level: the round length, the item the guest asks for, the item in each menu slot and
/// whether a wrong pick ends the round.
/// </summary>
public class MakeupGameData
{
	public float _gameTime;
	public MakeupItemType _answer;
	public Dictionary<MakeupMenuPos, MakeupItemType> _choices;
	public bool _failOnError;

	/// <summary>
	/// Reads the Level element with the given id from the makeup data file.
	/// </summary>
	public void Load(int levelID)
	{
		_choices = new Dictionary<MakeupMenuPos, MakeupItemType>();

		XmlNode node = XMLReaderUtils.GetLevelNode("Data/MicrogameData/makeupData", levelID);
		if (node == null) return;

		_gameTime = float.Parse(node.Attributes["gameTime"].Value, CultureInfo.InvariantCulture);
		_answer = (MakeupItemType)System.Enum.Parse(typeof(MakeupItemType), node.Attributes["answer"].Value);
		_failOnError = bool.Parse(node.Attributes["failOnError"].Value);
		foreach (XmlNode child in node.ChildNodes)
		{
			_choices.Add((MakeupMenuPos)System.Enum.Parse(typeof(MakeupMenuPos), child.Attributes["pos"].Value),
				(MakeupItemType)System.Enum.Parse(typeof(MakeupItemType), child.Attributes["item"].Value));
		}
	}
}
