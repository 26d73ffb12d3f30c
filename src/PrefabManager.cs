/*
 * Caches prefabs by resource path, so each path is loaded through Resources.Load only on its first
 * request and served from the dictionary afterwards. ClearBank empties the cache and asks Unity to
 * unload assets nothing references any more.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabManager
{
    #region Singleton
    private Dictionary<string, GameObject> _prefabsList = new Dictionary<string, GameObject>();

    public PrefabManager() { }
    private static PrefabManager SINGLE_INSTANCE = null;
    public static PrefabManager GetInstance()
    {
        if (SINGLE_INSTANCE == null)
        {
            SINGLE_INSTANCE = new PrefabManager();
        }
        return SINGLE_INSTANCE;
    }
    #endregion

    /// <summary>
    /// A null path logs and returns null; any other path is looked up first and loaded and stored
    /// only when absent.
    /// </summary>
    public GameObject GetPrefab(string prefabpath)
    {
        if (prefabpath == null)
        {
            Debug.Log("prefabpath is nUll");
            return null;
        }
        GameObject prefab = null;
        if (_prefabsList.ContainsKey(prefabpath))
        {
            prefab = _prefabsList[prefabpath];
        }
        else
        {
            prefab = (GameObject)Resources.Load(prefabpath);
            Assertion.AssertNotNull(prefab, "obj - PREFAB FAIL " + prefabpath);
            _prefabsList.Add(prefabpath, prefab);
        }
        return prefab;
    }

    public void ClearBank()
    {
        _prefabsList.Clear();
        // Runs after the cache is cleared so the prefabs it held no longer count as used.
        Resources.UnloadUnusedAssets();
    }

    public void PrintPrefabs()
    {
        int ctr = 1;
        foreach (string pref in _prefabsList.Keys)
        {
            Debug.Log(ctr + ".  " + pref);
            ctr++;
        }
        Debug.Log("count is " + _prefabsList.Keys.Count);
    }
}
