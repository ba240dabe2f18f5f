/*
 * Tower that, when its config has the Drive flag, switches the player between driving it and
 * leaving it. Driving puts the player in the Work state at workRoot, with the camera shooting from
 * fireRoot toward focuRoot. Without the Drive flag, operation falls through to base Operate.
 * Separately, Update fires a bullet every weaponCfg.attackSpeed seconds at the first non-prey
 * enemy within collision distance 10.
 */
using BaseLibrary;
using UnityEngine;

public class TowerBuild : BuildBase
{
    [SerializeField] protected Transform workRoot;//弹药搬运路径(工坊)
    [SerializeField] protected Transform fireRoot;//发射点
    [SerializeField] protected Transform focuRoot;//看向点
    public WeaponCfg weaponCfg;
    private float cool = 2;
    /// <summary>
    /// 开启驾驭的炮塔由玩家操作(再次操作离开)
    /// </summary>
    protected override void Operate()
    {
        if (!Cfg.HasFlag(BuildFlag.Drive))
        {
            base.Operate();
            return;
        }
        // A player already in the Work state is taken out: set to Rest, placed at the tower's x
        // and y with z 2, and the shoot camera ends.
        if (BattleManager.Player.State == UnitState.Work)
        {
            BattleManager.Player.State = UnitState.Rest;
            BattleManager.Player.Pos = new Vector3(Pos.x, Pos.y, 2);
            CameraManager.EndShoot();
        }
        else
        {
            BattleManager.Player.State = UnitState.Work;
            BattleManager.Player.Pos = workRoot.position;
            CameraManager.StartShoot(fireRoot, focuRoot, weaponCfg);
        }
        // Kept true in both branches, so the same interaction can both enter and leave.
        canOperate = true;
    }
    void Update()
    {
        if (!weaponCfg)
            return;
        //开火
        cool -= Time.deltaTime;
        // cool is reset only when a bullet is fired, so with no target it stays below zero and the
        // search repeats every frame.
        if(cool < 0)
        {
            EnemyController enemy = BattleManager.Enemys.Find((item) => Tool.CollisionDis(this, item) < 10 && ((EnemyCfg)item.attribute).enemyType != EnemyType.Prey);
            if (enemy)
            {
                // Flight time is sqrt(height / 4), and speed is distance / time. For example,
                // fireRoot y 4 gives 1 s, and an enemy 6 units away gives speed 6.
                float time = Mathf.Sqrt(fireRoot.position.y / 4);
                float distance = Mathf.Abs(enemy.transform.position.x - transform.position.x);
                Debug.LogWarning("距离" + distance + "落地时间" + time);
                BulletView.CreateBullet(BattleManager.Player, weaponCfg, fireRoot).speed = distance / time;
                cool = weaponCfg.attackSpeed;
            }
        }
    }
}
