/*
 * Daytime job behaviour for a student. Each In call restarts on a job change, yields to Flee or
 * Attack, fetches any prop GetTarget gives, and otherwise runs the job: engineers demolish then
 * repair their workerBuild, traders shuttle between FindFreeSchool stops, warriors and entourage
 * push out during their flag's battle, and the rest wander.
 */
using UnityEngine;

/// <summary>
/// 白天按岗位工作
/// </summary>
public class StudentState_Work : StudentStateBase
{
    private WorkType job;
    private float startX;
    private float targetX;
    private bool working;

    public StudentState_Work(StudentController unit) : base(unit, UnitState.Work)
    {
    }

    public override void Enter(UnitState oldId)
    {
        job = unit.Worker;
        working = false;
        unit.anim.Play(job == WorkType.Wander ? "Wander" : "Move");
        // startX anchors wandering and is the trader's last stop; targetX starts there so the
        // first Reach succeeds at once and picks a real target.
        startX = targetX = unit.Pos.x;
        if (job == WorkType.Trader)
            targetX = FindFreeSchool(true);
    }

    public override void Exit()
    {
    }

    public override void In()
    {
        //工作中换岗时重新开始
        if (job != unit.Worker)
            Enter(_id);
        if (Flee())
        {
            unit.State = UnitState.Flee;
            return;
        }
        if (unit.weapon && (unit.targets.Count > 0 || unit.targetBuild) && unit.AttackCool < 0)
        {
            unit.State = UnitState.Attack;
            return;
        }
        bool work = false;
        Prop prop = GetTarget();
        if (prop)
        {
            unit.Move(prop.transform.position.x, 1.7f);
        }
        else
        {
            switch (unit.Worker)
            {
                //工人施工:先拆除,再修满耐久
                case WorkType.Engineer when unit.workerBuild:
                    BuildBase build = unit.workerBuild;
                    // Edge gap under 0.5 counts as in reach; a buildSpeed of 2 over a 0.5 s frame
                    // takes 1 off DemolitionTime, and Hp only grows once that is at or below zero.
                    if (Tool.CollisionDis(unit, build) < 0.5f)
                    {
                        work = true;
                        if (build.DemolitionTime > 0)
                            build.DemolitionTime -= unit.buildSpeed * Time.deltaTime;
                        else
                            build.Hp += unit.buildSpeed * Time.deltaTime;
                    }
                    else
                        unit.Move(build, 1.5f);
                    break;
                //商人往返校区,每到一所得一份收益
                case WorkType.Trader:
                    if (Reach(targetX, 1))
                    {
                        // A stop pays only if it lies more than 1 from the last one, so returning
                        // to the same school earns nothing.
                        if (Tool.LogicDis(startX, targetX) > 1)
                            unit.wealth++;
                        startX = targetX;
                        targetX = FindFreeSchool(true);
                    }
                    break;
                //标旗战斗中向外进攻,随从跟随武士
                case WorkType.Warrior:
                case WorkType.Entourage:
                    if (!BuildBase.Flags[unit.belongLeft ? 0 : 1].Battle)
                    {
                        unit.State = UnitState.Move;
                        return;
                    }
                    StudentController leader = BattleManager.Students.Find(item => item.Worker == WorkType.Warrior && item.belongLeft == unit.belongLeft);
                    // Warriors head for their side's map edge (0 or MapSize); entourage stop 1.5
                    // behind the first warrior of their side, and head for that edge themselves
                    // when there is none.
                    Reach(unit.Worker == WorkType.Entourage && leader ? leader.Pos.x + (unit.belongLeft ? 1.5f : -1.5f) : (unit.belongLeft ? 0 : BattleManager.MapSize), 1);
                    break;
                //其余在散步范围内闲逛
                default:
                    if (Reach(targetX, 0.5f))
                        targetX = startX + Random.Range(-1f, 1f) * unit.workerCfg.walkRange;
                    break;
            }
        }
        if (work != working)
            unit.anim.Play((working = work) ? "Work" : "Move");
    }

    /// <summary>
    /// 走向x,到达返回true
    /// </summary>
    private bool Reach(float x, float scale)
    {
        if (Tool.LogicDis(x, unit) < 0.1f)
            return true;
        unit.Move(x, scale);
        return false;
    }
}
