/*
 * Enemy barrack. It loads shared enemy pools once and sends a patrol when students or the player
 * come near after a cooldown. When hit it calls in a burst of tougher patrols. When destroyed it
 * either ends the game or starts a red-night retaliation wave. Each barrack joins
 * BattleManager.BarrackBuilds in Init and leaves it in OnDead.
 */
using BaseLibrary;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 兵营
/// </summary>
public class BarrackBuild : BuildBase
{
    //单位池
    public static List<EnemyController> Patrol;
    public static List<EnemyController> Defense;
    //兵营字段
    public float empowerment;
    public float hitCool;

    protected override void Init()
    {
        base.Init();
        // Countdown in seconds before the alarm can fire; after each alarm it restarts at one full
        // day length.
        empowerment = BattleManager.Instance.dayTime;
        hitCool = 6;
        if (Patrol == null)
        {
            Patrol = ResManager.LoadObjects<EnemyController>("Prefab/Enemy/Patrol");

        }
        if (Defense == null)
        {
            Defense = ResManager.LoadObjects<EnemyController>("Prefab/Enemy").FindAll(item => ((EnemyCfg)item.attribute).enemyType == EnemyType.Normal);
        }
        BattleManager.BarrackBuilds.Add(this);
    }

    private void Update()
    {
        //解锁时间
        if (empowerment > 0)
        {
            empowerment -= Time.deltaTime;
        }
        //巡逻生成
        else if (BattleManager.Students.Find(unit => unit.Worker != WorkType.Wander && unit.CollisionDis(this) < 4)
        || BattleManager.Player.CollisionDis(this) < 1)
        {
            empowerment = BattleManager.Instance.dayTime;
            AudioManager.PlayRes("Effect/SE_Alarm_02", true, -1, 1f, 1f, Pos);

            // The patrol spawns 2 seconds later, and only if the barrack still exists.
            GameRoot.CreateTimer(() => { if (this) BattleManager.Instance.CreateUnit(Patrol.RandomTake(), Pos.x); }, 2);
        }
        hitCool -= Time.deltaTime;
    }
    public override void OnDead()
    {
        AudioManager.PlayRes("Build_Ruin");
        //停止警报声
        CreditorController.Instance.gameObject.SetActive(false);
        //标旗失效
        Flags[Tool.IsLeft(Pos.x) ? 0 : 1].Battle = false;
        BattleManager.DayTroops += BattleManager.Instance.day;
        //最后一个兵营则敌人停止进攻
        if (BattleManager.Builds.FindAll(item => item is BarrackBuild && item != this).Count == 0 || Cfg.level == 1)
        {
            EndWnd.Finish(GameEnd.Revenge);
        }
        else
        {
            //敌人兵营生成中止
            BattleManager.Instance.retaliate = true;
            BattleManager.NightType = NightType.Red;
            if (!BattleManager.IsSafetyTime)
            {
                BattleManager.Instance.CreateEnemyWave();
            }
        }
        BattleManager.BarrackBuilds.Remove(this);
        // Students pause for one second, then move again.
        foreach (var unit in BattleManager.Students)
        {
            unit.State = UnitState.Rest;
        }
        GameRoot.CreateTimer(() =>
        {
            foreach (var unit in BattleManager.Students)
            {
                unit.State = UnitState.Move;
            }
        }, 1f);
        base.OnDead();
    }

    public override void Hit(UnitController origin)
    {
        base.Hit(origin);
        // Starts at 6 and also drains every frame in Update; each hit while still cooling takes
        // off a further 0.5.
        if (hitCool < 0)
        {
            hitCool = 10;
            AudioManager.PlayRes("Effect/SFX_Common_Flute", true, -1, 1f, 1f, Pos);

            // With int bounds Random.Range excludes the upper one, so 2 to 4 patrols spawn. They
            // come 0.3 seconds apart starting at 2 seconds, each with six times its hp.
            for (int i = 0, r = Random.Range(2, 5); i < r; i++)
            {
                GameRoot.CreateTimer(() => { BattleManager.Instance.CreateUnit(Patrol.RandomTake(), Pos.x).hp *= 6; }, 2f + i * 0.3f);
            }
        }
        else hitCool -= 0.5f;
    }
}
