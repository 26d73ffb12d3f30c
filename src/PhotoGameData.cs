using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// One photo level: the round length, the pose to shoot, the poses the guest cycles through and
/// whether their order is shuffled.
/// </summary>
public class PhotoGameData
{
	public float gameTime;
	public PhotoGamePoseType targetPose;
	public bool shuffle;
	public List<PhotoGamePoseData> posesAvailable;

	/// <summary>
	/// Reads the Level element with the given id from the photo data file.
	/// </summary>
	public void Load(int levelID)
	{
		posesAvailable = new List<PhotoGamePoseData>();

		XmlNode node = XMLReaderUtils.GetLevelNode("Data/MicrogameData/photoData", levelID);
		if (node == null) return;

		gameTime = float.Parse(node.Attributes["gameTime"].Value, CultureInfo.InvariantCulture);
		targetPose = (PhotoGamePoseType)System.Enum.Parse(typeof(PhotoGamePoseType), node.Attributes["target"].Value);
		shuffle = bool.Parse(node.Attributes["shuffle"].Value);
		foreach (XmlNode child in node.ChildNodes)
		{
			PhotoGamePoseData pose = new PhotoGamePoseData();
			pose.type = (PhotoGamePoseType)System.Enum.Parse(typeof(PhotoGamePoseType), child.Attributes["type"].Value);
			pose.duration = float.Parse(child.Attributes["duration"].Value, CultureInfo.InvariantCulture);
			posesAvailable.Add(pose);
		}
	}
}
