using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// One customer of a level's queue: which zombie comes, how many seconds after opening it may
/// enter, and the stations it needs in order, read from a Data/levelQueueData child such as
/// &lt;Zombie zombie="1" time="0" stations="4,2,9" vars="1,1,0"/&gt;; assistant="1" part="0" gives it an
/// assistant body part to carry.
/// </summary>
public class ZombieQueue
{
    /// <summary>
    /// One station visit; _activityVariable picks the microgame's level data there.
    /// </summary>
    public class Activity
    {
        public int _stationID;
        public int _activityVariable;
    }

    public int _index;
    public int _zombieID;
    public float _arrivalTime;
    public List<Activity> _activities = new List<Activity>();
    /// <summary>
    /// The assistant whose part the customer carries (0 for none), and the part.
    /// </summary>
    public int _assistantID;
    public int _assistantPart;

    public ZombieQueue(XmlNode node, int index)
    {
        _index = index;
        _zombieID = int.Parse(node.Attributes.GetNamedItem("zombie").Value);
        _arrivalTime = float.Parse(node.Attributes.GetNamedItem("time").Value, CultureInfo.InvariantCulture);

        XmlNode assistantNode = node.Attributes.GetNamedItem("assistant");
        if(assistantNode != null)
        {
            _assistantID = int.Parse(assistantNode.Value);
            _assistantPart = int.Parse(node.Attributes.GetNamedItem("part").Value);
        }

        string[] stations = node.Attributes.GetNamedItem("stations").Value.Split(',');
        XmlNode varsNode = node.Attributes.GetNamedItem("vars");
        // Without vars every visit plays its microgame's first level.
        string[] vars = (varsNode != null) ? varsNode.Value.Split(',') : new string[0];

        for(int i = 0; i < stations.Length; i++)
        {
            Activity activity = new Activity();
            activity._stationID = int.Parse(stations[i]);
            activity._activityVariable = (i < vars.Length) ? int.Parse(vars[i]) : 1;
            _activities.Add(activity);
        }
    }
}
