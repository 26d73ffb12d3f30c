/*
 * Holds an ordered queue of station indices and shows a numbered marker over each queued station.
 * TaskQueue makes all its markers once, at construction, parented to one holder object. AddTask
 * and the Remove methods change the index list, then UpdateSprites places marker i on the i-th
 * queued station and hides the rest.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaskObject
{
	private GameObject _gameObject;
	private GMText _text;
	private int _queueNumber;
	
	public TaskObject()
	{
		_gameObject = (GameObject)GameObject.Instantiate( 
			PrefabManager.GetInstance().GetPrefab( "GMPrefabs/GameElements/Queue") );
		_gameObject.name = "queue";
		_text = _gameObject.GetComponentInChildren<GMText>();
	}
	
	public void SetNumber( int number )
	{
		_queueNumber = number;
		_text.SetText( _queueNumber.ToString() );
	}
	
	public int GetNumber()
	{
		return _queueNumber;
	}
	
	public GameObject GetGameOject()
	{
		return _gameObject;
	}
	
	public void SetOnStation( Station st )
	{
		// The marker sits in front of the station's top sprite, with a smaller offset for lever
		// stations.
		Vector3 position = st.GetTopSpritePosition();
		position.z -= 0.3f;
		if( st.IsLever() )
		{
			position.x += 0.07f;
			position.y -= 0.02f;
		}
		else
		{
			position.x += 0.12f;
			position.y -= 0.08f;
		}
		_gameObject.transform.position = position;
		SetVisible( true );
	}
	
	public void SetVisible( bool visibility )
	{
		_gameObject.SetActiveRecursively( visibility );
	}
	
	public void Destroy()
	{
		_text = null;
		GameObject.Destroy( _gameObject );
	}
}

public class TaskQueue
{
	public List<int> _taskStationsIdx = new List<int>();
	private List<TaskObject> _queueDisplays;
	public int _queueLimit = 5;
	public GameObject _gameObject = new GameObject();
	
	public TaskQueue ()
	{
		_gameObject.name = "Queue system";
		_taskStationsIdx.Clear();
		_queueDisplays = new List<TaskObject>();
		// The loop starts at 1, so TASK_QUEUE_MAX minus one markers are made, numbered from 1 up
		// to that count.
		for(int i = 1; i < GlobalVariables.TASK_QUEUE_MAX; i++)
		{
			TaskObject newQueue = new TaskObject();
			newQueue.GetGameOject().transform.parent = _gameObject.transform;
			newQueue.SetNumber(i);
			newQueue.SetVisible( false );
			_queueDisplays.Add( newQueue );
		}
	}
	
	/// <summary>
	/// Rejects the task when _queueLimit is reached, when no marker is left for a new entry, or
	/// when the station is already queued; with 4 markers, a fifth task fails even under a limit of
	/// 5.
	/// </summary>
	public bool AddTask( int idx )
	{
		if( _taskStationsIdx.Count >= _queueLimit )
		{
			return false;
		}
		if( (_taskStationsIdx.Count + 1) > _queueDisplays.Count )
		{
			return false;
		}
		if( _taskStationsIdx.Contains( idx ) )
		{
			return false;
		}
		_taskStationsIdx.Add( idx );
		UpdateSprites();
		return true;
	}
	
	public void RemoveFirstTask()
	{
		if( _taskStationsIdx.Count > 0 )
		{
			// Removing the head shifts the rest up, so each marker number moves to the next
			// station in line.
			_taskStationsIdx.RemoveAt(0);
			UpdateSprites();
		}
	}
	
	public void RemoveAllTasks()
	{
		if( _taskStationsIdx.Count > 0 )
		{
			_taskStationsIdx.Clear();
			UpdateSprites();
		}
	}
	
	public void UpdateSprites()
	{
		for(int i = 0; i < _queueDisplays.Count; i++)
		{
			TaskObject to = _queueDisplays[i];
			if( i >= _taskStationsIdx.Count )
			{
				to.SetVisible( false );
			}
			else
			{
				// Queued values index StationManager's _stationList directly, and HasTaskedStation
				// compares them with Station._index.
				int stationIdx = _taskStationsIdx[i];
				Station st = StationManager.GetInstance()._stationList[stationIdx];
				to.SetOnStation( st );
			}
		}
	}
	
	public bool HasTasks()
	{
		return (_taskStationsIdx.Count > 0);
	}
	
	public bool HasTaskedStation( Station st )
	{
		int index = st._index;
		return _taskStationsIdx.Contains( index );
	}
	
	public void Destroy()
	{
		_taskStationsIdx.Clear();
		for(int i = 0; i < _queueDisplays.Count; i++)
		{
			_queueDisplays[i].Destroy();
		}
		_queueDisplays.Clear();
		GameObject.Destroy( _gameObject );
	}
}
