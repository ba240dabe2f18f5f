/*
 * Enemy unit that joins the battle's enemy list, picks targets once a second among nearby students
 * and the player, and attacks with a bullet or a melee strike. It can carry one picked-up prop on
 * propRoot. Hits drain hp first and then wealth, and the unit dies only when both are spent, which
 * releases any carried prop.
 */
using System.Collections.Generic;
using System.Linq;
using BaseLibrary;
using UnityEngine;

public class EnemyController : UnitController
{
    public Transform propRoot;
    protected override void Awake()
    {
        base.Awake();
        BattleManager.Enemys.Add(this);
        // The FSM must exist before State is set, because the State setter forwards to _fsm.Trans.
        _fsm = FsmSystem<UnitState>.CreateEnemyFsm(this);
        State = UnitState.Move;
        hpMax = hp = attribute.hp;
        weapon = ((EnemyCfg)attribute).weapon;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        BattleManager.Enemys.Remove(this);
    }
    protected override bool ChangeDirCondition() => false;

    public override void TickSecond()
    {
        base.TickSecond();
        // Enemies of type Prey skip all targeting and the surrender roll.
        if (((EnemyCfg)attribute).enemyType != EnemyType.Prey)
        {
            targets.Clear();
            //目前只对玩家和学生的战士工程师进行防御锁敌
            foreach (var stu in BattleManager.Students)
                if (stu != null && Tool.CollisionDis(this, stu) < weapon.lockRange
                    && stu.Worker != WorkType.Wander)
                    targets.Add(stu);
            //本回合搜寻敌方建筑的目标不应该受到建筑员工的影响
            targetBuild = BattleManager.Builds.Find((build) => build is WallBuild && build.belong == 1 && Tool.LogicDis(build, this) < weapon.lockRange + 5);
            if (BattleManager.Player.State != UnitState.Surrender && Tool.CollisionDis(this, BattleManager.Player) < weapon.lockRange)
                targets.Add(BattleManager.Player);

            //当时间越接近日落，敌对生物越好选择投降
            if (UnityEngine.Random.Range(0, .4f) < Mathf.Clamp01(BattleManager.Instance.time / BattleManager.Instance.dayTime - 3.5f))
                State = UnitState.Surrender;
        }
    }

    public override bool PickUp(Prop item, bool effective = true)
    {
        if (effective)
        {
            // Only an enemy with no wealth keeps the prop as a visible trophy and surrenders;
            // otherwise the pickup just adds one wealth.
            if (wealth == 0)
            {
                State = UnitState.Surrender;
                propRoot.gameObject.SetActive(true);
                var junk = Instantiate(item.gameObject, propRoot);
                // The copy is disabled as a Prop and loses gravity so it stays fixed under
                // propRoot; Hit re-enables child 0 when the enemy dies.
                junk.GetComponent<Prop>().enabled = false;
                Rigidbody rigd = junk.GetComponent<Rigidbody>();
                if (rigd) rigd.useGravity = false;
                junk.transform.localPosition = Vector3.zero;
                junk.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            }
            else wealth++;
        }
        return true;
    }
    public override void Attack()
    {
        if (!weapon)
            return;
        if (weapon.type != BulletState.COMBAT)
            BulletView.CreateBullet(this, weapon, firePoint);
        else
        {
            if (weapon.emitSound) AudioManager.Play(weapon.emitSound, -1, 1f, 2f, transform.position);
            if (blocked)
                blocked.Hit(this);
            else
            {
                // Picks the nearest target by logic distance; on an empty list FirstOrDefault
                // gives null, and the check below then skips the hit.
                var tr = targets.OrderBy((stu) => Tool.LogicDis(this, stu)).FirstOrDefault();
                if (tr && Tool.CollisionDis(this, tr) < weapon.damageRange)
                    tr.Hit(this);
            }

            if (weapon.hitSound)
                AudioManager.Play(weapon.hitSound, -1, 1f, 2f, transform.position);
        }

    }
    public override void Hit(UnitController origin)
    {
        int damage = 1;
        if (origin.weapon)
            damage = origin.weapon.damage;
        if (origin.weapon != null && origin.weapon.repelRange != 0 && !attribute.HasFlag(UnitFlag.Heavy))
            GameRoot.CreateMover(transform, Pos + Mathf.Sign(Pos.x - origin.Pos.x) * Vector3.right, origin.weapon.repelRange, 0.2f, null);

        // Example: hp 2, wealth 1, damage 3: wealth drops to 0 and one pyroxene spawns while hp
        // stays 2; the next such hit sets hp to 0 and kills.
        if (hp >= damage)
            hp -= damage;
        else if (wealth > 0)
        {
            wealth--;
            Prop_Pyroxene.Creat(Pos + Vector3.up + Vector3.back, 1, linkPar: this);
        }
        else
            hp = 0;

        if (hp <= 0 && wealth <= 0)
        {
            if (propRoot != null && propRoot.childCount > 0)
            {
                propRoot.GetChild(0).GetComponent<Prop>().enabled = true;
                propRoot.GetChild(0).parent = BattleManager.Instance.propRoot;
            }
            State = UnitState.Dead;
        }
    }
}
