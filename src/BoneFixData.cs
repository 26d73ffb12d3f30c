using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// One bone fixing level: the round length and, per bone part, its tilt and the clicks it takes to
/// centre it. Parts and tilts are written as FixBonesInfo reads them ("Left arm", "right").
/// </summary>
public class BoneFixData
{
	public float gameTime;
	public List<FixBonesInfo> boneInfo;

	/// <summary>
	/// Reads the Level element with the given id from the bone fix data file.
	/// </summary>
	public void Load(int levelID)
	{
		boneInfo = new List<FixBonesInfo>();

		XmlNode node = XMLReaderUtils.GetLevelNode("Data/MicrogameData/boneFixData", levelID);
		if (node == null) return;

		gameTime = float.Parse(node.Attributes["gameTime"].Value, CultureInfo.InvariantCulture);
		foreach (XmlNode child in node.ChildNodes)
		{
			FixBonesInfo info = new FixBonesInfo();
			info.SetBonePart(child.Attributes["part"].Value);
			info.SetBoneTilt(child.Attributes["tilt"].Value);
			info.ClicksToFix = int.Parse(child.Attributes["clicks"].Value);
			boneInfo.Add(info);
		}
	}
}
