/*
 * Acts as an in-between scene: on Start it unloads unused assets, runs a generation-0 garbage
 * collection, then loads the level named by LevelManager._applicationToLoad.
 */
using UnityEngine;

public class Flush : MonoBehaviour
{
	void Start () 
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect(0);
		Debug.Log("FLUSH! - UNLOADED AND GC COLECTED");
		Application.LoadLevel(LevelManager.GetInstance()._applicationToLoad);
	}
}
