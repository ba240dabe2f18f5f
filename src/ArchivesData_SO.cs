/*
 * Holds the player's settings, progress and battle state in one object, which the base class
 * stores as JSON. playArchive is the shared instance that Save writes. Apply pushes the screen
 * mode and the two volumes to the screen and the mixer. A full Save first lets every live Archives
 * entry copy its state into playArchive.
 */
using System.Collections.Generic;
using BaseLibrary;
using UnityEngine;

/// <summary>
/// 存档与设置
/// </summary>
public class ArchivesData_SO : ArchivesDataBase_SO<ArchivesData_SO>
{
    /// <summary>
    /// This must be assigned before Save runs, because Save always writes it.
    /// </summary>
    public static ArchivesData_SO playArchive;
    /// <summary>
    /// 正在读档
    /// </summary>
    public static bool isLoad;

    #region 设置
    public float ShowMode;
    public float V_Music = 1;
    public float V_Sound = 1;
    #endregion

    #region 进度
    public bool[] guide = new bool[1];
    public bool[] end = new bool[6];
    public bool[] battle = new bool[2];
    public List<Vector2> track = new List<Vector2>();
    public int alterLevel;
    #endregion

    #region 战局
    public int gameWeek, day, troop, funds, wealth, debt;
    public NightType nightType, yesternightType;
    public int[] buildsID, propsID, unitsID, unitsWealth, unitsProp, unitsHead, unitsShoe;
    public ArchivesVector3[] buildsPos, propsPos, unitsPos;
    public bool[] buildsHandle, buildsVis, unitsDir;
    public AfforestManager.Afforest[] afforestList;
    #endregion

    /// <summary>
    /// 按名称读写设置项
    /// </summary>
    public float this[string key]
    {
        // Fields are read and written by name through reflection. The field must be a float; an
        // unknown name makes GetField return null, which throws.
        get => (float)GetType().GetField(key).GetValue(this);
        set => GetType().GetField(key).SetValue(this, value);
    }

    /// <summary>
    /// 应用设置(音量转为分贝)
    /// </summary>
    public void Apply(bool save)
    {
        Screen.fullScreen = ShowMode > 0;
        foreach (var key in new[] { "V_Music", "V_Sound" })
            AudioManager.Instance.audioMixer.SetFloat(key, Mathf.Log10(Mathf.Max(this[key], 0.0001f)) * 20);
        if (save)
            Save(true);
    }

    /// <summary>
    /// 保存,onlySetting时不收集战局
    /// </summary>
    public static void Save(bool onlySetting)
    {
        if (!onlySetting)
        {
            // Unity's null comparison treats destroyed objects as null, so they are removed before
            // saving.
            Archives.list.RemoveAll(item => item as Object == null);
            foreach (var item in Archives.list)
                item.Save(playArchive);
        }
        // The file is written even for settings-only saves.
        playArchive.Write();
    }
}
