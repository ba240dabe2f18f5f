/*
 * Config asset for one prop type. Init fills a table from every asset under GameData/Prop before
 * the first scene loads, keyed by ID, so a duplicate ID throws; Get returns the Prop prefab at
 * that entry's resPath and throws for an unknown id.
 */
using BaseLibrary;
using System.Collections.Generic;
using UnityEngine;

public class PropCfg : LoadScriptableObject
{
    public bool equip;
    /// <summary>
    /// 装备部位 Weapon/Head/Shoe
    /// </summary>
    public string addPoint;
    public int hp;
    public float speed;
    public WorkType workType;
    public WeaponCfg weapon;
    public bool allowStudent;

    #region 静态方法
    static Dictionary<int, PropCfg> data;
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    public static void Init()
    {
        data = new Dictionary<int, PropCfg>();
        foreach (PropCfg item in ResManager.LoadObjects<PropCfg>("GameData/Prop"))
        {
            data.Add(item.ID, item);
        }
    }
    public static Prop Get(int id)
    {
        return ResManager.LoadRes<Prop>("Prefab/" + data[id].resPath);
    }
    #endregion
}
