/*
 * Patrols an enemy under the Move state id. For its first 5 seconds of ticks the unit only roams.
 * After that it surrenders when it has no targets or has strayed too far. A prop within 3 units is
 * approached first, then the first target, and the unit attacks once any target is a player with
 * non-negative wealth or a student whose role is not Wander.
 */
using UnityEngine;

public class EnemyState_Patrol : EnemyStateBase
{
    private float bornX;
    private bool onLeft;
    /// <summary>
    /// Counts down only in In and is never reset on Enter, so the grace period happens once per
    /// state object.
    /// </summary>
    private float time = 5;

    public EnemyState_Patrol(EnemyController unit) : base(unit, UnitState.Move)
    {
        bornX = unit.Pos.x;
    }

    public override void Enter(UnitState oldId)
    {
        if (unit && unit.anim) unit.anim.Play("Move");
        // Records which side of townVect the unit starts on; the roaming branch moves with the
        // opposite flag.
        onLeft = unit.Pos.x < BattleManager.Cfg.townVect;
    }

    public override void Exit()
    {
        
    }

    public override void In()
    {
        if (time > 0)
        {
            time -= Time.deltaTime;
        }
        else if (unit.targets.Count == 0 || Mathf.Abs(unit.Pos.x - bornX) > 12f)
        {
            // Gives up with no targets or beyond 12 units from spawn.
            unit.State = UnitState.Surrender;
            return;
        }
        Prop prop = BattleManager.Props.Find(item => item != null && Tool.LogicDis(unit, item.transform.position.x) < 3);
        if (prop)
        {
            unit.Move(prop.transform.position.x, 0.9f);
        }
        else if (unit.targets.Count > 0)
        {
            unit.Move(unit.targets[0].Pos.x, 0.9f);
            if (unit.targets.Find(item => (item is PlayerController && item.wealth >= 0) || (item is StudentController && (item as StudentController).Worker != WorkType.Wander)))
            {
                unit.State = UnitState.Attack;
            }
        }
        else if (!unit.Move(!onLeft, 1f) || unit.targets.Find(item => (item is PlayerController && item.wealth >= 0) || (item is StudentController && (item as StudentController).Worker != WorkType.Wander)))
        {
            unit.State = UnitState.Attack;
        }
    }
}
