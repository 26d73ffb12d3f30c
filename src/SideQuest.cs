using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the side-quest handlers: holds the quest data and its objects, counts progress on the HUD
/// and raises the finished event once _itemCount actions are done.
/// </summary>
public class SideQuest
{
    public delegate void FinishedSideQuestEvent();
    public FinishedSideQuestEvent _finishedSideQuestEvent;

    public int _itemCount;
    protected int _doneCount;
    protected SideQuestData _data;
    protected GameObject _gameObject;

    public virtual void Create(SideQuestData data, GameObject parent)
    {
        _data = data;
        _itemCount = data.GetDataInt("object_count");
        _doneCount = 0;
        _gameObject = new GameObject();
        _gameObject.name = "SideQuest " + data._type;
        _gameObject.transform.parent = parent.transform;
    }

    /// <summary>
    /// Readies the goal notice that the level start shows; its text is the quest's "goal" key.
    /// </summary>
    public virtual void Prepare()
    {
        NotificationManager.GetInstance().AddToNotifications(NotificationType.SIDEQUEST_COLLECTION);
        Notification notif = NotificationManager.GetInstance().GetNotification(NotificationType.SIDEQUEST_COLLECTION);
        notif.SetText(Language.Get(_data.GetData("goal")));
    }

    /// <summary>
    /// Opens the quest's own tutorial, when the data names one.
    /// </summary>
    public virtual void PrepareTutorials()
    {
        if (_data.HasData("tutorial"))
        {
            TutorialManager.GetInstance().TriggerSidequestTutorial(_data.GetDataInt("tutorial"));
        }
    }

    /// <summary>
    /// Moves the quest's running tutorial on by one node.
    /// </summary>
    public virtual void ProcessTutorials()
    {
        if (_data.HasData("tutorial") && TutorialManager.GetInstance().GetCurrentTutorialID() == _data.GetDataInt("tutorial"))
        {
            TutorialManager.GetInstance().IncrementNode();
        }
    }

    public virtual bool MouseDown(float x, float y)
    {
        return false;
    }

    public virtual void MouseMove(float x, float y)
    {
    }

    public virtual bool MouseUp(float x, float y)
    {
        return false;
    }

    public virtual void Update()
    {
    }

    public virtual void Destroy()
    {
        Object.Destroy(_gameObject);
    }

    /// <summary>
    /// Counts one action on the HUD ("2/5"); the action that reaches _itemCount finishes the quest,
    /// later ones count nothing.
    /// </summary>
    protected void AddProgress()
    {
        if (_doneCount >= _itemCount)
        {
            return;
        }
        _doneCount++;
        MainHud mainHud = (MainHud)UIManager.GetInstance().GetWindow(UI_Type.HUD);
        mainHud.SetSideQuestText(_doneCount + "/" + _itemCount);
        if (_doneCount >= _itemCount)
        {
            mainHud.SetCloseWindow(1f);
            if (_finishedSideQuestEvent != null)
            {
                _finishedSideQuestEvent();
            }
        }
    }

    /// <summary>
    /// Makes one sprite of the quest's "item" for each "x,y" screen point of its "positions"
    /// (points split by ';').
    /// </summary>
    protected List<GMSprite> CreateItems()
    {
        List<GMSprite> items = new List<GMSprite>();
        foreach (string point in _data.GetData("positions").Split(';'))
        {
            string[] xy = point.Split(',');
            GMSprite item = GMSprite.CreateSprite(_data.GetData("collection"), _data.GetData("item"));
            item.transform.parent = _gameObject.transform;
            item.SetPosition(float.Parse(xy[0]), float.Parse(xy[1]), GlobalVariables.EFFECTS_LAYER);
            items.Add(item);
        }
        return items;
    }
}
