/*
 * Reads the side-quest XML into a list of SideQuestData on the first GetInstance, then answers
 * lookups by town and level with a linear search. Load starts a fresh list, so calling it again
 * replaces all earlier quests.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Reads Data/sideQuestData once and finds the side quest of a town's level, if it has one.
/// </summary>
public class SideQuestDataManager
{
    /// <summary>
    /// Stays empty when the file yields no main nodes.
    /// </summary>
    private List<SideQuestData> _sideQuests;

    #region Singleton
    private SideQuestDataManager()
    {
        // The file is read on the first GetInstance call, so the data is ready before any lookup.
        Load();
    }
    private static SideQuestDataManager SINGLE_INSTANCE = null;
    public static SideQuestDataManager GetInstance()
    {
        if (SINGLE_INSTANCE == null)
        {
            SINGLE_INSTANCE = new SideQuestDataManager();
        }
        return SINGLE_INSTANCE;
    }
    #endregion

    /// <summary>
    /// Each SideQuest element carries town, level and type; every other attribute becomes a named
    /// value of the quest.
    /// </summary>
    public void Load()
    {
        _sideQuests = new List<SideQuestData>();
        XmlNodeList nodes = XMLReaderUtils.GetMainNodesUtf8Xml("Data/sideQuestData", "SideQuestData");
        if (nodes.Count == 0)
        {
            Debug.Log("Loading of file SideQuestData was cancelled, no nodes seen.");
            return;
        }
        // Only the first main node's children are read, and non-element nodes such as comments are
        // skipped.
        foreach (XmlNode node in nodes[0].ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element)
            {
                continue;
            }
            SideQuestData data = new SideQuestData();
            foreach (XmlAttribute attribute in node.Attributes)
            {
                if (attribute.Name == "town")
                {
                    data._townID = int.Parse(attribute.Value);
                }
                else if (attribute.Name == "level")
                {
                    data._levelIdx = int.Parse(attribute.Value);
                }
                else if (attribute.Name == "type")
                {
                    // Enum.Parse is case-sensitive and throws on a name that SideQuestType lacks.
                    data._type = (SideQuestType)System.Enum.Parse(typeof(SideQuestType), attribute.Value);
                }
                else
                {
                    // Other attributes, such as goal or object_count, are kept as strings for
                    // GetData and GetDataInt.
                    data._data.Add(attribute.Name, attribute.Value);
                }
            }
            _sideQuests.Add(data);
        }
    }

    /// <summary>
    /// Returns the first entry that matches both town and level, so a later duplicate is never
    /// found. Null means the level has no side quest.
    /// </summary>
    public SideQuestData GetSideQuest(int townID, int levelIndex)
    {
        foreach (SideQuestData data in _sideQuests)
        {
            if (data._townID == townID && data._levelIdx == levelIndex)
            {
                return data;
            }
        }
        return null;
    }
}
