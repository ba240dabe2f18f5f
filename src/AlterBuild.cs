/*
 * Raises an altar level one step per operation and lowers it one step each dawn while it is above
 * zero. Each level shows one more piece of scenery, widens the light and gives every student and
 * the player a fixed stat bonus. The static Level, the instance level and the saved alterLevel
 * change together, so Blessing can give units that arrive later the full current bonus. Reaching
 * level 5 ends the game.
 */
using BaseLibrary;
using System.Collections.Generic;
using UnityEngine;

public class AlterBuild : BuildBase
{
    #region 字段
    private const int MaxLevel = 6;
    public static int Level;
    private int level;
    [SerializeField]
    private List<GameObject> parts;
    [SerializeField]
    private SpuriousLight light;
    #endregion

    #region 方法
    /// <summary>
    /// 初始化回调
    /// </summary>
    protected override void Init()
    {
        base.Init();
        BattleManager.OnDawn += OnDawn;
        int saved = ArchivesData_SO.playArchive.alterLevel;
        // Zeroing before the replay makes each replayed step start from 0. A saved level of 3
        // re-enables parts 0, 1 and 2 and re-applies three rounds of bonuses.
        Level = ArchivesData_SO.playArchive.alterLevel = 0;
        foreach (var item in parts)
        {
            item.SetActive(false);
        }
        //录入存档因此需要手动设置
        if (ArchivesData_SO.isLoad)
        {
            for (int i = 0; i < saved; i++)
            {
                UpdateLevel(true);
            }
        }
    }
    /// <summary>
    /// 实际Hanlde逻辑
    /// </summary>
    protected override void Operate()
    {
        UpdateLevel(true);
        //脱战条件
        resMeet = Mathf.Min(20, 6 + level * 3);
    }
    /// <summary>
    /// 黎明回调
    /// </summary>
    private void OnDawn()
    {
        if (level > 0)
        {
            UpdateLevel(false);
        }
    }
    /// <summary>
    /// 用于更新等级的逻辑
    /// </summary>
    /// <param name="add"></param>
    void UpdateLevel(bool add)
    {
        if (add)
        {
            // Read before the increment, so going from 2 to 3 shows parts[2]. Lowering hides
            // parts[Level - 1], the last piece shown.
            parts[Level].SetActive(true);
            //升级提示
            if (!ArchivesData_SO.isLoad)
            {
                AudioManager.PlayRes("UI_Victory_ST_01");
            }
        }
        else
        {
            parts[Level - 1].SetActive(false);
        }
        Level = (ArchivesData_SO.playArchive.alterLevel = level += add ? 1 : -1);
        //照明变换
        light.range = 4 + level * 2;

        switch (level)
        {
            case 5:
                if (AfforestManager.Degree() > 0.8f && BattleManager.BarrackBuilds.Count <= 2 && BattleManager.Instance.waitStudent.Count == 0)
                {
                    EndWnd.Finish(GameEnd.Flawless);
                }
                else
                {
                    EndWnd.Finish(GameEnd.Resurrection);
                }
                break;
        }
        //赋能移除赋能
        foreach (var item in BattleManager.Students)
        {
            if (item.weapon)
            {
                item.weapon.attackSpeed += 0.5f * (add ? 1 : -1);
                item.weapon.lockRange += 0.75f * (add ? 1 : -1);
            }
            item.Speed += 0.1f * (add ? 1 : -1);
            item.buildSpeed += 0.2f * (add ? 1 : -1);
        }
        BattleManager.Player.Speed += 0.1f * (add ? 1 : -1);

    }
    /// <summary>
    /// 单位上下场祝福
    /// </summary>
    /// <param name="unit"></param>
    public static void Blessing(StudentController unit)
    {
        // Adds the whole bonus for the current Level at once. At Level 3 that is +1.5 attack
        // speed, +2.25 lock range, +0.3 speed and +0.6 build speed.
        if (unit.weapon)
        {
            unit.weapon.attackSpeed += Level * 0.5f;
            unit.weapon.lockRange += Level * 0.75f;
        }
        unit.Speed += Level * 0.1f;
        unit.buildSpeed += Level * 0.2f;
    }
    #endregion
}
