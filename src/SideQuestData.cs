using System.Collections.Generic;

/// <summary>
/// One level's side quest from Data/sideQuestData: its town, level index and type, and the named
/// values (icon, object_count, reward, ...) the quest and the HUD read.
/// </summary>
public class SideQuestData
{
    public int _townID;
    public int _levelIdx;
    public SideQuestType _type;
    public Dictionary<string, string> _data = new Dictionary<string, string>();

    public bool HasData(string key)
    {
        return _data.ContainsKey(key);
    }

    /// <summary>
    /// A missing key gives an empty string.
    /// </summary>
    public string GetData(string key)
    {
        if (_data.ContainsKey(key))
        {
            return _data[key];
        }
        return string.Empty;
    }

    /// <summary>
    /// A missing key gives 0.
    /// </summary>
    public int GetDataInt(string key)
    {
        if (_data.ContainsKey(key))
        {
            return int.Parse(_data[key]);
        }
        return 0;
    }
}
