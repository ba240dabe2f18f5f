/*
 * Unit settings asset with a flag list, plus a table of every unit config keyed by ID, built
 * before the first scene. Get returns the prefab at the config's path, or a random one when that
 * path is a folder.
 */
using BaseLibrary;
using System.Collections.Generic;
using UnityEngine;

public class UnitCfg : LoadScriptableObject
{
    [SerializeField]
    [CustomLabel("标旗")]
    List<UnitFlag> flags;//标签
    public float speed;
    public int hp;

    public bool HasFlag(UnitFlag flag)
    {
        return flags.Contains(flag);
    }
    #region 静态方法
    static Dictionary<int, UnitCfg> data;
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    public static void Init()
    {
        data = new Dictionary<int, UnitCfg>();
        //预加载
        foreach (UnitCfg item in ResManager.LoadObjects<UnitCfg>("GameData/Unit"))
        {
            // Two assets sharing an ID make Dictionary.Add throw; an unknown id in Get throws
            // KeyNotFoundException.
            data.Add(item.ID, item);
        }
    }
    public static UnitController Get(int id)
    {
        if (!data[id].resIsFolder)
        {
            return ResManager.LoadRes<UnitController>("Prefab/" + data[id].resPath, isNew: false);
        }
        return ResManager.LoadObjects<UnitController>("Prefab/" + data[id].resPath).RandomTake();
    }
    #endregion
}
