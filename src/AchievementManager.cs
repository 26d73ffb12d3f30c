using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Counts game events towards the achievements read from Data/achievementData and unlocks each one
/// on the active profile, with its notice, once its count is reached.
/// </summary>
public class AchievementManager
{
    /// <summary>
    /// One achievement: the event it counts, how many distinct values it needs and, when _values is
    /// not empty, the only values that count (its count is then their number).
    /// </summary>
    public class Achievement
    {
        public string _ID;
        public AchievementTriggerType _trigger;
        public int _count;
        public string _icon;
        public List<int> _values = new List<int>();
    }

    public List<Achievement> _achievementList;

    #region Singleton
    private AchievementManager()
    {
        Load();
    }
    private static AchievementManager SINGLE_INSTANCE = null;
    public static AchievementManager GetInstance()
    {
        if (SINGLE_INSTANCE == null)
        {
            SINGLE_INSTANCE = new AchievementManager();
        }
        return SINGLE_INSTANCE;
    }
    #endregion

    public void Load()
    {
        _achievementList = new List<Achievement>();
        XmlNodeList nodes = XMLReaderUtils.GetMainNodesUtf8Xml("Data/achievementData", "AchievementData");
        if (nodes.Count == 0)
        {
            Debug.Log("Loading of file AchievementData was cancelled, no nodes seen.");
            return;
        }
        foreach (XmlNode node in nodes[0].ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element)
            {
                continue;
            }
            Achievement data = new Achievement();
            data._ID = node.Attributes.GetNamedItem("id").Value;
            data._trigger = (AchievementTriggerType)System.Enum.Parse(typeof(AchievementTriggerType), node.Attributes.GetNamedItem("trigger").Value);
            data._icon = node.Attributes.GetNamedItem("icon").Value;
            XmlNode values = node.Attributes.GetNamedItem("values");
            if (values != null)
            {
                foreach (string value in values.Value.Split(','))
                {
                    data._values.Add(int.Parse(value));
                }
                data._count = data._values.Count;
            }
            else
            {
                data._count = int.Parse(node.Attributes.GetNamedItem("count").Value);
            }
            _achievementList.Add(data);
        }
    }

    /// <summary>
    /// Counts one more occurrence of the event for every achievement it feeds.
    /// </summary>
    public void Trigger(AchievementTriggerType type)
    {
        foreach (Achievement achievement in _achievementList)
        {
            if (achievement._trigger == type)
            {
                Count(achievement, GetProgress(achievement._ID).Count + 1);
            }
        }
    }

    /// <summary>
    /// Counts the given value (a town, level or zombie id) once for every achievement the event
    /// feeds; the same value given again does not count twice.
    /// </summary>
    public void CustomTrigger(AchievementTriggerType type, int value)
    {
        foreach (Achievement achievement in _achievementList)
        {
            if (achievement._trigger == type)
            {
                if (achievement._values.Count > 0 && !achievement._values.Contains(value))
                {
                    continue;
                }
                Count(achievement, value);
            }
        }
    }

    public bool IsUnlocked(string id)
    {
        foreach (Achievement achievement in _achievementList)
        {
            if (achievement._ID == id)
            {
                return GetProgress(id).Count >= achievement._count;
            }
        }
        return false;
    }

    /// <summary>
    /// The distinct values counted so far for an achievement, kept on the active profile.
    /// </summary>
    public List<int> GetProgress(string id)
    {
        Dictionary<string, List<int>> saved = PlayerDataManager.GetInstance().GetActiveProfile()._achievements;
        return saved.ContainsKey(id) ? saved[id] : new List<int>();
    }

    /// <summary>
    /// Unlocked achievements count nothing more; the one that reaches its count shows its notice.
    /// </summary>
    private void Count(Achievement achievement, int value)
    {
        Dictionary<string, List<int>> saved = PlayerDataManager.GetInstance().GetActiveProfile()._achievements;
        if (!saved.ContainsKey(achievement._ID))
        {
            saved.Add(achievement._ID, new List<int>());
        }
        List<int> progress = saved[achievement._ID];
        if (progress.Count >= achievement._count || progress.Contains(value))
        {
            return;
        }
        progress.Add(value);
        if (progress.Count >= achievement._count)
        {
            Debug.Log("Achievement unlocked " + achievement._ID);
            NotificationManager.GetInstance().AddToNotifications(NotificationType.ACHIEVEMENT);
            NotificationManager.GetInstance().ShowAchievementNotification(achievement._ID, achievement._icon);
        }
    }
}
