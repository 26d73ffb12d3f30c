using System.Globalization;
using System.Xml;

/// <summary>
/// One level of the hero, read from Data/mainCharacterData: what buying it costs and how fast the
/// hero walks with it.
/// </summary>
public class MainCharacterData
{
    public int _level;
    public int _cost;
    /// <summary>
    /// Pixels per second.
    /// </summary>
    public float _speed;

    /// <summary>
    /// Null for a level the file does not have.
    /// </summary>
    public static MainCharacterData Load(int level)
    {
        XmlNodeList nodes = XMLReaderUtils.GetMainNodes("Data/mainCharacterData", "Level");
        for(int i = 0; i < nodes.Count; i++)
        {
            XmlNode node = nodes[i];
            if(int.Parse(node.Attributes.GetNamedItem("level").Value) != level)
            {
                continue;
            }

            MainCharacterData data = new MainCharacterData();
            data._level = level;
            data._cost = int.Parse(node.Attributes.GetNamedItem("cost").Value);
            data._speed = float.Parse(node.Attributes.GetNamedItem("speed").Value, CultureInfo.InvariantCulture);
            return data;
        }
        return null;
    }
}
