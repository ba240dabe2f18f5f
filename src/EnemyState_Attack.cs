/*
 * Runs a single enemy swing. Entering refuses while the attack cooldown is positive, resets it to
 * the weapon's attack speed and aims at the blocking building first, else at a random non-null
 * target unit. Each tick counts down the Attack animation's length. While the target is within
 * lock range a melee weapon steps toward it, and a lost target or a finished swing returns the
 * unit to Move. Patrol enemies more than 12 units from the x where this state was built surrender
 * instead.
 */
using UnityEngine;

public class EnemyState_Attack : EnemyStateBase
{
    private float attackTime;
    private UnitController targetUnit;
    private BuildBase targetBuild;
    private float bornX;

    public EnemyState_Attack(EnemyController unit) : base(unit, UnitState.Attack)
    {
        bornX = unit.Pos.x;
    }

    public override void Enter(UnitState oldId)
    {
        // Restores the previous state at once while the cooldown is still running.
        if (unit.AttackCool > 0)
        {
            unit.State = oldId;
            return;
        }
        unit.AttackCool = attribute.weapon.attackSpeed;
        attackTime = Tool.GetAnimStateLength(unit.anim, "Attack");
        if (unit.blocked)
        {
            targetBuild = unit.blocked;
            unit.anim.Play("Attack");
        }
        else if (unit.targets.FindAll(item => item != null).Count > 0)
        {
            // Null entries are filtered out first, e.g. three targets with one null leave two, and
            // Random.Range(0, 2) returns index 0 or 1.
            targetUnit = unit.targets.FindAll(item => item != null)[Random.Range(0, unit.targets.FindAll(item => item != null).Count)];
            if (unit && unit.anim)
            {
                unit.anim.Play("Attack");
            }
        }
        else
        {
            Debug.LogWarning($"进入攻击状态，但是没有找到目标");
            unit.State = UnitState.Move;
        }
    }

    public override void Exit()
    {
        targetUnit = null;
        targetBuild = null;
    }

    public override void In()
    {
        if (attribute.enemyType == EnemyType.Patrol && Mathf.Abs(unit.Pos.x - bornX) > 12)
        {
            unit.State = UnitState.Surrender;
            return;
        }
        if (attackTime > 0)
        {
            attackTime -= Time.deltaTime;
            if (targetBuild && Tool.CollisionDis(targetBuild, unit) < attribute.weapon.lockRange)
            {
                if (attribute.weapon.type == BulletState.COMBAT)
                {
                    unit.Move(targetBuild.Pos.x, 1.5f);
                }
            }
            else if (targetUnit && Tool.CollisionDis(targetUnit, unit) < attribute.weapon.lockRange)
            {
                if (attribute.weapon.type == BulletState.COMBAT)
                {
                    unit.Move(targetUnit.Pos.x, 1.5f);
                }
            }
            else
            {
                unit.State = UnitState.Move;
                return;
            }
        }
        else
        {
            unit.State = UnitState.Move;
        }
        
    }
}
