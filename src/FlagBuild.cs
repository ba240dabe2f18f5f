/*
 * Battle flag for one side of the town. Operating it sends that side's first idle warrior and up
 * to four of its entourage into work, and marks the side as in battle in the save.
 */
using BaseLibrary;
using UnityEngine;

/// <summary>
/// 旗帜建筑
/// </summary>
public class FlagBuild : BuildBase
{
    int index;
    /// <summary>
    /// 战斗中
    /// </summary>
    public bool Battle
    {
        // Index 0 is left and 1 right, matching BuildBase.Flags.
        get => ArchivesData_SO.playArchive.battle[index];
        set => ArchivesData_SO.playArchive.battle[index] = value;
    }
    protected override void Init()
    {
        base.Init();
        index = Tool.IsLeft(Pos.x) ? 0 : 1;
        Flags[index] = this;
    }
    protected override void Operate()
    {
        // On load no units are moved; the flag only becomes operable again.
        if (ArchivesData_SO.isLoad)
        {
            isHandle = false;
            canOperate = true;
            return;
        }
        //寻找领导
        var unit = BattleManager.Students.Find(item => item.State == UnitState.Move && item.Worker == WorkType.Warrior
        && Tool.IsLeft(Pos.x) == item.belongLeft);
        var follow = BattleManager.Students.FindAll(item => item.Worker == WorkType.Entourage && item.State == UnitState.Move
        && Tool.IsLeft(Pos.x) == item.belongLeft);
        //标记指挥
        unit.State = UnitState.Work;
        int n = 0;
        for (int i = 0; i < follow.Count; i++)
        {
            // ++n exceeds 4 at the fifth follower, so at most four are assigned.
            if (++n > 4)
            {
                break;
            }
            follow[i].State = UnitState.Work;
        }
        Battle = true;
        isHandle = false;
    }
    /// <summary>
    /// 根据是否战斗决定能否建造
    /// </summary>
    public override bool CanOperate()
    {
        // Replaces the base checks entirely; only an idle warrior on the same side is required.
        return BattleManager.Students.Find(item => item.State == UnitState.Move && item.Worker == WorkType.Warrior
        && Tool.IsLeft(Pos.x) == item.belongLeft) != null;
    }
}
