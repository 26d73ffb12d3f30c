using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// One chemical Z level: the round length, the grid used, the pipe in each used cell, the entry and
/// exit cells and the rows of the entry and exit pipes.
/// </summary>
public class ChemicalZData
{
	public float gameTime;
	public ChemZGridType gridType;
	public Dictionary<ChemZGridPos, ChemicalPipeInfo> pipeInfo;
	public ChemZGridPos entryPipe;
	public ChemZGridPos exitPipe;
	public ChemZPipePos entryPipePos;
	public ChemZPipePos exitPipePos;

	/// <summary>
	/// Reads the Level element with the given id from the chemical Z data file.
	/// </summary>
	public void Load(int levelID)
	{
		pipeInfo = new Dictionary<ChemZGridPos, ChemicalPipeInfo>();

		XmlNode node = XMLReaderUtils.GetLevelNode("Data/MicrogameData/chemicalZData", levelID);
		if (node == null) return;

		gameTime = float.Parse(node.Attributes["gameTime"].Value, CultureInfo.InvariantCulture);
		gridType = (ChemZGridType)System.Enum.Parse(typeof(ChemZGridType), node.Attributes["grid"].Value);
		entryPipe = (ChemZGridPos)System.Enum.Parse(typeof(ChemZGridPos), node.Attributes["entry"].Value);
		exitPipe = (ChemZGridPos)System.Enum.Parse(typeof(ChemZGridPos), node.Attributes["exit"].Value);
		entryPipePos = (ChemZPipePos)System.Enum.Parse(typeof(ChemZPipePos), node.Attributes["entryRow"].Value);
		exitPipePos = (ChemZPipePos)System.Enum.Parse(typeof(ChemZPipePos), node.Attributes["exitRow"].Value);
		foreach (XmlNode child in node.ChildNodes)
		{
			ChemicalPipeInfo info = new ChemicalPipeInfo();
			info.pipeType = (ChemicalPipeType)System.Enum.Parse(typeof(ChemicalPipeType), child.Attributes["type"].Value);
			info.pipeRotation = (ChemicalPipeRotation)System.Enum.Parse(typeof(ChemicalPipeRotation), child.Attributes["rotation"].Value);
			pipeInfo.Add((ChemZGridPos)System.Enum.Parse(typeof(ChemZGridPos), child.Attributes["pos"].Value), info);
		}
	}
}
