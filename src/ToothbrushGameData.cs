using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// One toothbrush level: the round length and the brushing strokes in order, each an arrow type
/// and whether the arrow is mirrored on x and on y.
/// </summary>
public class ToothbrushGameData
{
	public float gameTime;
	public List<ToothbrushDirectionType> strokes;
	public List<bool> xFlips;
	public List<bool> yFlips;

	/// <summary>
	/// Reads the Level element with the given id from the toothbrush data file.
	/// </summary>
	public void Load(int levelID)
	{
		strokes = new List<ToothbrushDirectionType>();
		xFlips = new List<bool>();
		yFlips = new List<bool>();

		XmlNode node = XMLReaderUtils.GetLevelNode("Data/MicrogameData/toothbrushData", levelID);
		if (node == null) return;

		gameTime = float.Parse(node.Attributes["gameTime"].Value, CultureInfo.InvariantCulture);
		foreach (XmlNode child in node.ChildNodes)
		{
			strokes.Add((ToothbrushDirectionType)System.Enum.Parse(typeof(ToothbrushDirectionType), child.Attributes["type"].Value));
			xFlips.Add(bool.Parse(child.Attributes["xFlip"].Value));
			yFlips.Add(bool.Parse(child.Attributes["yFlip"].Value));
		}
	}
}
