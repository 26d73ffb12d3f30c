/*
 * Keeps one notification object per notification kind, each built from a UI prefab under a shared
 * parent object, and shows them when asked. Every kind maps to one of two screen corners. The
 * assistant, assistant-collection and side-quest kinds wait in a per-corner queue while that
 * corner is busy. OnNotificationEnded is attached as each notification's end callback: it frees
 * the corner and shows the next queued kind. AddToNotifications initializes lazily, and Reset
 * destroys everything and nulls the collections, so the next AddToNotifications rebuilds them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotificationManager
{
    /// <summary>
    /// One live notification per kind; both Add calls are guarded by ContainsKey, so a repeated
    /// request for a kind is ignored rather than throwing.
    /// </summary>
    private Dictionary<NotificationType, Notification> _notificationList;

    /// <summary>
    /// FIFO of pending kinds per corner, filled only by CheckQueue and drained one entry at a time
    /// by OnNotificationEnded.
    /// </summary>
    private Dictionary<NotificationPositionType, Queue<NotificationType>> _queue;
    /// <summary>
    /// True while a queued-kind notification occupies the corner; the Show methods set it and
    /// OnNotificationEnded clears it.
    /// </summary>
    private Dictionary<NotificationPositionType, bool> _shown;
    /// <summary>
    /// Parent of every notification instance, so destroying it also removes all of them.
    /// </summary>
    private GameObject _gameObject;

    #region Singleton
    private NotificationManager() { }
    private static NotificationManager SINGLE_INSTANCE = null;
    /// <summary>
    /// Lazily creates the single instance on first call; the private constructor prevents other
    /// instances.
    /// </summary>
    public static NotificationManager GetInstance()
    {
        if (SINGLE_INSTANCE == null)
        {
            SINGLE_INSTANCE = new NotificationManager();
        }
        return SINGLE_INSTANCE;
    }
    #endregion

    /// <summary>
    /// Creates only the pieces that are missing, so a repeated call keeps existing queues and
    /// flags; the map is still emptied every time.
    /// </summary>
    public void Initialize()
    {
        if (_gameObject == null)
        {
            _gameObject = new GameObject();
            _gameObject.transform.position = Vector3.zero;
            _gameObject.name = "Notification Manager";
        }

        if (_notificationList == null)
        {
            _notificationList = new Dictionary<NotificationType, Notification>();
        }

        if (_queue == null)
        {
            _queue = new Dictionary<NotificationPositionType, Queue<NotificationType>>();
            // GetPositionType returns only these two corners, so the indexers in CheckQueue and
            // OnNotificationEnded always find a key.
            _queue.Add(NotificationPositionType.UPPER_RIGHT, new Queue<NotificationType>());
            _queue.Add(NotificationPositionType.LOWER_RIGHT, new Queue<NotificationType>());
        }

        if (_shown == null)
        {
            _shown = new Dictionary<NotificationPositionType, bool>();
            _shown.Add(NotificationPositionType.UPPER_RIGHT, false);
            _shown.Add(NotificationPositionType.LOWER_RIGHT, false);
        }

        _notificationList.Clear();
    }

    /// <summary>
    /// Destroys each notification object, then nulls all three collections so AddToNotifications
    /// sees null and calls Initialize again.
    /// </summary>
    public void Reset()
    {
        if (_notificationList != null) 
        {
            foreach (NotificationType type in _notificationList.Keys)
            {
                Notification notif = _notificationList[type];
                if (notif != null)
                {
                    GameObject.Destroy(notif.gameObject);
                }
            }
            _notificationList.Clear();
        }

        if (_shown != null)
        {
            if (_shown.ContainsKey(NotificationPositionType.LOWER_RIGHT))
            {
                _shown[NotificationPositionType.LOWER_RIGHT] = false;
            }
            if (_shown.ContainsKey(NotificationPositionType.UPPER_RIGHT))
            {
                _shown[NotificationPositionType.UPPER_RIGHT] = false;
            }
        }

        if (_queue != null)
        {
            _queue.Clear();
        }

        _notificationList = null;
        _queue = null;
        _shown = null;

        if (_gameObject != null)
        {
            GameObject.Destroy(_gameObject);
        }
    }

    /// <summary>
    /// Picks kinds by current scene: FUNERARIA gets level and score, plus assistant when
    /// AssistantManager reports a part in the level; WHACK_ZOMBIE and STONE_DEFENSE get level only;
    /// any other scene gets none.
    /// </summary>
    public void CreateNotifications()
    {
        if (LevelManager.GetInstance()._currentScene == SceneType.FUNERARIA)
        {
            AddToNotifications(NotificationType.LEVEL);
            AddToNotifications(NotificationType.SCORE);
            if (AssistantManager.GetInstance().IsPartInLevel())
            {
                AddToNotifications(NotificationType.ASSISTANT);
            }
        }
        else if (LevelManager.GetInstance()._currentScene == SceneType.WHACK_ZOMBIE)
        {
            AddToNotifications(NotificationType.LEVEL);
        }
        else if (LevelManager.GetInstance()._currentScene == SceneType.STONE_DEFENSE)
        {
            AddToNotifications(NotificationType.LEVEL);
        }
    }

    /// <summary>
    /// Builds the collection window with its own component and SetUp instead of an animation name,
    /// and returns early when it already exists; it expects Initialize to have run.
    /// </summary>
    public void CreateAssistantUpdateNotification()
    {
        if (_notificationList.ContainsKey(NotificationType.ASSISTANT_COLLECTION))
        {
            return;
        }
        GameObject obj = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/UI/AssistantUpdateWindow"));
        obj.transform.parent = _gameObject.transform;
        
        AssistantUpdateNotification notification = obj.AddComponent<AssistantUpdateNotification>();
        notification.SetUp();
        notification.SetType(NotificationType.ASSISTANT_COLLECTION);
        // Routing the end event here is what frees the corner and pulls the next queued kind.
        notification._endNotification = new Notification.EndNotificationEvent(OnNotificationEnded);
        _notificationList.Add(NotificationType.ASSISTANT_COLLECTION, notification);
    }

    /// <summary>
    /// Returns null before initialization or for a kind never created, which makes every Show
    /// method do nothing.
    /// </summary>
    public Notification GetNotification(NotificationType type)
    {
        if (_notificationList == null)
        {
            return null;
        }
        if (_notificationList.ContainsKey(type))
        {
            return _notificationList[type];
        }
        return null;
    }

    /// <summary>
    /// Returns true after queuing when the kind's corner is busy, and the caller must then skip
    /// showing; for example, a side-quest request while the assistant notice is up is queued in
    /// LOWER_RIGHT.
    /// </summary>
    private bool CheckQueue(NotificationType type)
    {
        NotificationPositionType posType = GetPositionType(type);
        if (_shown[posType])
        {
            Debug.Log("Enqueue'd " + type.ToString());
            _queue[posType].Enqueue(type);
            return true;
        }
        return false;
    }

    public void ShowAchievementNotification(string achievementID, string achievementFilename)
    {
        Notification notif = GetNotification(NotificationType.ACHIEVEMENT);
        if (notif != null) 
        {
            // The title key is the achievement ID plus "_T", and 240 is passed to WrapText;
            // achievements never touch the queue or flags.
            notif.WrapText(Language.Get(achievementID + "_T"), 240);
            notif.SetIcon(achievementFilename);
            notif.Show();
        }
    }

    public void ShowLevelNotification()
    {
        Notification notif = GetNotification(NotificationType.LEVEL);
        if (notif != null)
        {
            // _levelIndex is zero-based, so index 0 replaces "(x)" with "1".
            int level = LevelManager.GetInstance()._levelIndex + 1;
            string text = Language.Get("LEVEL_NOTIFICATION");
            text = text.Replace("(x)", level.ToString());
            notif.SetText(text);
            notif.Show();
        }
    }

    public void ShowGoalNotification()
    {
        Notification notif = GetNotification(NotificationType.SCORE);
        if (notif != null)
        {
            notif.Show();
        }
    }

    public void ShowExpertNotification()
    {
        Notification notif = GetNotification(NotificationType.SCORE);
        if (notif != null)
        {
            // Reuses the SCORE object, so the expert sprite stays set on it after this call.
            notif.SetSprite("goal_reached_expert");
            notif.Show();
        }
    }

    public void ShowAssistantNofication()
    {
        Notification notif = GetNotification(NotificationType.ASSISTANT);
        if (notif != null)
        {
            // The queue check runs only once the notification exists, so a request made before
            // creation is dropped instead of queued.
            if (CheckQueue(NotificationType.ASSISTANT))
            {
                return;
            }
            _shown[GetPositionType(NotificationType.ASSISTANT)] = true;
            notif.SetText(Language.Get("GET_ASSISTANT_PART"));
            notif.Show();
        }
    }

    public bool ShowAssistantUpdateNotification()
    {
        // Here the queue check runs before the existence check, so the kind is queued even with no
        // window; the method returns true only when it actually shows.
        if (CheckQueue(NotificationType.ASSISTANT_COLLECTION))
        {
            return false;
        }

        Notification notif = GetNotification(NotificationType.ASSISTANT_COLLECTION);
        if (notif != null)
        {
            _shown[GetPositionType(NotificationType.ASSISTANT_COLLECTION)] = true;
            ((AssistantUpdateNotification)notif).Show();
            return true;
        }
        return false;
    }

    public void ShowSideQuestNotification()
    {
        Notification notif = GetNotification(NotificationType.SIDEQUEST_COLLECTION);
        if (notif != null)
        {
            if (CheckQueue(NotificationType.SIDEQUEST_COLLECTION))
            {
                return;
            }
            _shown[GetPositionType(NotificationType.SIDEQUEST_COLLECTION)] = true;
            notif.Show();
        }
    }


    /// <summary>
    /// Lazily initializes, ignores kinds already present, and instantiates "GMPrefabs/UI/" plus the
    /// mapped prefab name with a plain Notification component.
    /// </summary>
    public void AddToNotifications(NotificationType type)
    {
        if (_notificationList == null || _gameObject == null)
        {
            Initialize();
        }

        if (_notificationList.ContainsKey(type))
        {
            return;
        }

        string prefabPath = GetNotificationName(type);
        GameObject obj = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/UI/" + prefabPath));
        // Parenting under the manager object lets Reset's destroy of that object remove it.
        obj.transform.parent = _gameObject.transform;
        Notification notification = obj.AddComponent<Notification>();
        string animation = GetAnimationName(type);
        notification.SetAnimation(animation);
        notification.SetType(type);
        notification._endNotification = new Notification.EndNotificationEvent(OnNotificationEnded);
        _notificationList.Add(type, notification);
    }

    /// <summary>
    /// Frees the corner, then shows at most one queued kind, whose Show method marks the corner
    /// busy again. For example, when ASSISTANT ends with SIDEQUEST_COLLECTION queued, the flag
    /// drops, CheckQueue returns false and the side quest shows.
    /// </summary>
    public void OnNotificationEnded(NotificationType type)
    {
        NotificationPositionType posType = GetPositionType(type);
        _shown[posType] = false;

        if (_queue[posType].Count > 0)
        {
            NotificationType nextType = _queue[posType].Dequeue();
            switch (nextType)
            {
                case NotificationType.ASSISTANT:
                    Debug.Log("Dequeue'd ASSISTANT");
                    ShowAssistantNofication();
                    break;

                case NotificationType.ASSISTANT_COLLECTION:
                    Debug.Log("Dequeue'd ASSISTANT_COLLECTION");
                    ShowAssistantUpdateNotification();
                    break;

                case NotificationType.SIDEQUEST_COLLECTION:
                    Debug.Log("Dequeue'd SIDEQUEST_COLLECTION");
                    ShowSideQuestNotification();
                    break;

                // LEVEL, SCORE and ACHIEVEMENT never reach here, since their Show methods do not
                // call CheckQueue.
                default:
                    break;
            }
        }
    }

    private string GetNotificationName(NotificationType type)
    {
        if (type == NotificationType.SCORE)
        {
            return "NotificationScore";
        }
        else if (type == NotificationType.LEVEL)
        {
            return "NotificationLevel";
        }
        else if (type == NotificationType.ACHIEVEMENT)
        {
            return "NotificationAchievement";
        }
        else if (type == NotificationType.ASSISTANT || type == NotificationType.SIDEQUEST_COLLECTION)
        {
            // Assistant and side-quest notices share one prefab and differ only by type and the
            // text set when shown.
            return "NotificationAssistant";
        }
        else if (type == NotificationType.ASSISTANT_COLLECTION)
        {
            return "AssistantCollectionWindow";
        }
        return string.Empty;
    }

    private string GetAnimationName(NotificationType type)
    {
        if (type == NotificationType.SCORE)
        {
            return "scorenotification";
        }
        else if (type == NotificationType.LEVEL)
        {
            return "levelnotification";
        }
        else if (type == NotificationType.ACHIEVEMENT)
        {
            return "achievementnotification";
        }
        else
        {
            // Assistant, side-quest and collection kinds, and any unlisted kind, share the basic
            // animation.
            return "basicnotification";
        }
    }

    private NotificationPositionType GetPositionType(NotificationType type)
    {
        // Only these three kinds go to the upper corner; all queued kinds share the single
        // lower-right slot.
        if (type == NotificationType.ACHIEVEMENT ||
            type == NotificationType.LEVEL ||
            type == NotificationType.SCORE)
        {
            return NotificationPositionType.UPPER_RIGHT;
        }
        else
        {
            return NotificationPositionType.LOWER_RIGHT;
        }
    }
}
