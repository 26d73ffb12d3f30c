using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// One flower arrangement level, one file per level: the round length, how long each spot glows,
/// the bouquet spots, the menu entries and whether the spot order and the menu are shuffled.
/// </summary>
public class FlowerArrangementData
{
	private const string DATA_PATH = "Data/MicrogameData/flowerData_";

	public float gameTime;
	public float interval;
	public bool randomizeSequence;
	public bool randomizeMenu;
	public List<FlowerPositions> flowers;
	public Dictionary<FlowerMenuPos, FlowerMenuItem> menuItems;

	private int _levelID;

	public void Load(int levelID)
	{
		_levelID = levelID;
		flowers = new List<FlowerPositions>();
		menuItems = new Dictionary<FlowerMenuPos, FlowerMenuItem>();

		// Each level has its own file, named by the path prefix followed by the level number.
		XmlNodeList nodes = XMLReaderUtils.GetMainNodes(DATA_PATH + levelID, "FlowerArrangement");
		// On a missing file the lists come back empty, but gameTime, interval and the two flags
		// keep whatever values they had before.
		if (nodes.Count == 0)
		{
			Debug.LogError("No flower data for level " + levelID);
			return;
		}

		// Only the first FlowerArrangement element is read; any further ones are ignored.
		XmlNode node = nodes[0];
		// Invariant culture means "1.5" parses the same on every machine locale, and Save writes
		// numbers the same way.
		gameTime = float.Parse(node.Attributes["gameTime"].Value, CultureInfo.InvariantCulture);
		interval = float.Parse(node.Attributes["interval"].Value, CultureInfo.InvariantCulture);
		// bool.Parse ignores case, so the "True" and "False" that Save writes read back correctly.
		randomizeSequence = bool.Parse(node.Attributes["randomizeSequence"].Value);
		randomizeMenu = bool.Parse(node.Attributes["randomizeMenu"].Value);
		foreach (XmlNode child in node.ChildNodes)
		{
			// The type is parsed before the element name is checked, so every child needs a type
			// attribute naming a FlowerType. Enum.Parse is case-sensitive here and throws on
			// anything else.
			FlowerType type = (FlowerType)System.Enum.Parse(typeof(FlowerType), child.Attributes["type"].Value);
			if (child.Name == "Flower")
			{
				// FlowerPositions is a struct, so both fields must be set before it can be added.
				FlowerPositions pos;
				pos.type = type;
				pos.position = new Vector3(F(child, "x"), F(child, "y"), F(child, "z"));
				flowers.Add(pos);
			}
			else if (child.Name == "Menu")
			{
				FlowerMenuItem item = new FlowerMenuItem();
				item.type = type;
				item.hideOnCorrect = bool.Parse(child.Attributes["hideOnCorrect"].Value);
				// Each menu position may appear only once per level; Dictionary.Add throws on a
				// repeated pos.
				menuItems.Add((FlowerMenuPos)System.Enum.Parse(typeof(FlowerMenuPos), child.Attributes["pos"].Value), item);
			}
		}
	}

	private static float F(XmlNode node, string name)
	{
		return float.Parse(node.Attributes[name].Value, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Writes this level back to its data file in the form Load reads, as the editor saves it.
	/// </summary>
	public void Save()
	{
		XmlWriterSettings writerSettings = new XmlWriterSettings();
		writerSettings.Indent = true;
		writerSettings.Encoding = System.Text.Encoding.UTF8;
		// The path is relative to the working directory and points into the project's Resources
		// folder. An existing file is overwritten.
		XmlWriter xmlOut = XmlWriter.Create("Assets/Game/Resources/" + DATA_PATH + _levelID + ".xml", writerSettings);
		try
		{
			xmlOut.WriteStartDocument();
			xmlOut.WriteStartElement("FlowerArrangement");
			WriterUtils.WriteAttribute(xmlOut, "gameTime", gameTime.ToString(CultureInfo.InvariantCulture));
			WriterUtils.WriteAttribute(xmlOut, "interval", interval.ToString(CultureInfo.InvariantCulture));
			WriterUtils.WriteAttribute(xmlOut, "randomizeSequence", randomizeSequence.ToString());
			WriterUtils.WriteAttribute(xmlOut, "randomizeMenu", randomizeMenu.ToString());
			foreach (FlowerPositions pos in flowers)
			{
				xmlOut.WriteStartElement("Flower");
				WriterUtils.WriteAttribute(xmlOut, "type", pos.type.ToString());
				WriterUtils.WriteAttribute(xmlOut, "x", pos.position.x.ToString(CultureInfo.InvariantCulture));
				WriterUtils.WriteAttribute(xmlOut, "y", pos.position.y.ToString(CultureInfo.InvariantCulture));
				WriterUtils.WriteAttribute(xmlOut, "z", pos.position.z.ToString(CultureInfo.InvariantCulture));
				xmlOut.WriteEndElement();
			}
			// Menu entries are written in the dictionary's enumeration order, which need not match
			// the order they were read in.
			foreach (FlowerMenuPos key in menuItems.Keys)
			{
				xmlOut.WriteStartElement("Menu");
				WriterUtils.WriteAttribute(xmlOut, "pos", key.ToString());
				WriterUtils.WriteAttribute(xmlOut, "type", menuItems[key].type.ToString());
				WriterUtils.WriteAttribute(xmlOut, "hideOnCorrect", menuItems[key].hideOnCorrect.ToString());
				xmlOut.WriteEndElement();
			}
			xmlOut.WriteEndElement();
		}
		finally
		{
			// Closing in finally releases the file even if a write throws, though the file may
			// then be left partly written.
			xmlOut.Close();
		}
	}
}
