using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// The fixed traits of one kind of zombie, read once from Data/zombieData: its look, pay, size and
/// patience.
/// </summary>
public class ZombieData
{
    private static Dictionary<int, ZombieData> _loaded = null;

    public int _ID;
    /// <summary>
    /// Number of the zombie's art, e.g. "3" for the spriter "zombie3" and the icon "z3".
    /// </summary>
    public string _spriter;
    public bool _female;
    public int _pay;
    /// <summary>
    /// Height in pixels; a drop point sits 0.36 of it below the cursor.
    /// </summary>
    public float _sizeY;
    /// <summary>
    /// Patience hearts on arrival.
    /// </summary>
    public int _patience;

    /// <summary>
    /// Loaded on the first request for any id; null for an id the file does not have.
    /// </summary>
    public static ZombieData GetZombieData(int id)
    {
        if(_loaded == null)
        {
            _loaded = new Dictionary<int, ZombieData>();
            XmlNodeList nodes = XMLReaderUtils.GetMainNodes("Data/zombieData", "Zombie");
            for(int i = 0; i < nodes.Count; i++)
            {
                XmlNode node = nodes[i];
                ZombieData data = new ZombieData();
                data._ID = int.Parse(node.Attributes.GetNamedItem("id").Value);
                data._spriter = node.Attributes.GetNamedItem("spriter").Value;
                data._female = node.Attributes.GetNamedItem("female").Value == "true";
                data._pay = int.Parse(node.Attributes.GetNamedItem("pay").Value);
                data._sizeY = float.Parse(node.Attributes.GetNamedItem("sizey").Value, CultureInfo.InvariantCulture);
                data._patience = int.Parse(node.Attributes.GetNamedItem("patience").Value);
                _loaded.Add(data._ID, data);
            }
        }

        if(!_loaded.ContainsKey(id))
        {
            return null;
        }
        return _loaded[id];
    }
}
