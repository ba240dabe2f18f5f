/*
 * Bullets are spawned by CreateBullet and then updated each frame according to the weapon type.
 * Each update searches BattleManager's units and buildings for targets and calls Hit, and the
 * bullet destroys itself once its work is done. Melee and beam types hit in the frame they appear.
 * Heavy beams hit repeatedly, grenades fall until they land, and other types fly straight until
 * they find a target or time out.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 子弹,命中发射者的敌方单位或阻挡的建筑
/// </summary>
public class BulletView : MonoBehaviour
{
    public float speed;
    private UnitController origin;
    private WeaponCfg weapon;
    private float dir;
    private Vector3 heading;
    private float fall;
    private float time;
    private float cool;

    /// <summary>
    /// 从发射点发射,单位朝向它面对的方向,炮塔朝向校区外
    /// </summary>
    public static BulletView CreateBullet(UnitController origin, WeaponCfg weapon, Transform firePoint)
    {
        // Shots from the unit's own fire point go the way its first child faces: a y angle below
        // 180 gives +1. Other fire points point away from the side given by Tool.IsLeft.
        float dir = firePoint == origin.firePoint ? (origin.transform.GetChild(0).localEulerAngles.y < 180 ? 1 : -1) : (Tool.IsLeft(firePoint.position.x) ? -1 : 1);
        if (weapon.emitSound)
            AudioManager.Play(weapon.emitSound, -1, 1f, 2f, firePoint.position);
        BulletView bullet = null;
        //霰弹分为多发,按弧度散开
        for (int i = 0, count = weapon.type == BulletState.SHRAONEL ? 5 : 1; i < count; i++)
        {
            // Five pellets spread evenly: the factors -0.5, -0.25, 0, 0.25 and 0.5 are multiplied
            // by curveCoefficient, in radians.
            float angle = count > 1 ? (i / (count - 1f) - 0.5f) * weapon.curveCoefficient : 0;
            bullet = new GameObject("Bullet").AddComponent<BulletView>();
            bullet.transform.position = firePoint.position + dir * weapon.bulletOffset * Vector3.right;
            bullet.origin = origin;
            bullet.weapon = weapon;
            bullet.speed = weapon.bulletSpeed;
            bullet.dir = dir;
            bullet.heading = new Vector3(dir * Mathf.Cos(angle), Mathf.Sin(angle));
            // A grenade starts with an upward speed of curveCoefficient × bulletSpeed.
            bullet.fall = weapon.type == BulletState.GRENADE ? weapon.curveCoefficient * weapon.bulletSpeed : 0;
        }
        // Only the last pellet is returned.
        return bullet;
    }

    private void Update()
    {
        // A bullet whose shooter is gone is removed without hitting anything.
        if (!origin)
        {
            Destroy(gameObject);
            return;
        }
        time += Time.deltaTime;
        switch (weapon.type)
        {
            case BulletState.COMBAT:
            case BulletState.BEAM:
                // The search is centred half the range ahead and uses a radius of half the range.
                // It hits the nearest target, and the bullet is destroyed in the same frame.
                Hit(Find(weapon.Range / 2, weapon.Range / 2).FirstOrDefault());
                break;
            case BulletState.HEAVYBEAM:
                // cool starts at zero, so the first frame hits. After that the beam hits every 0.2
                // s until bulletDuration has passed.
                if ((cool -= Time.deltaTime) < 0)
                {
                    cool = 0.2f;
                    Hit(Find(weapon.Range / 2, weapon.Range / 2).FirstOrDefault());
                }
                if (time < weapon.bulletDuration)
                    return;
                break;
            case BulletState.GRENADE:
                //重力下落,落地爆炸
                fall -= 8 * Time.deltaTime;
                transform.position += (heading * speed + fall * Vector3.up) * Time.deltaTime;
                if (transform.position.y > 0)
                    return;
                Find(0, weapon.damageRange).ForEach(Hit);
                break;
            default:
                transform.position += heading * speed * Time.deltaTime;
                var target = Find(0, weapon.damageRange).FirstOrDefault();
                // The bullet flies on until it touches a target or reaches bulletDuration. If it
                // expires, Hit receives null and does nothing.
                if (!target && time < weapon.bulletDuration)
                    return;
                Hit(target);
                break;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// 前方shift处range内的目标,由近到远
    /// </summary>
    private List<BaseMono> Find(float shift, float range)
    {
        Vector3 center = transform.position + shift * dir * Vector3.right;
        //敌人打校区一方(流浪者除外),校区一方打全部敌方单位(含猎物)
        return BattleManager.Units.Where(item => item.State != UnitState.Dead && (origin is EnemyController ? !(item is EnemyController) && item.belong != 0 : item is EnemyController))
            .Concat<BaseMono>(BattleManager.Builds.Where(item => item.belong != 0 && item.belong != origin.belong && item.Hp > 0
                && (item == origin.targetBuild || weapon.canBlock && item.Cfg.HasFlag(BuildFlag.Obstacle))))
            .Where(item => Tool.CollisionDis(center, item) < range)
            .OrderBy(item => Tool.LogicDis(item, transform.position)).ToList();
    }

    private void Hit(BaseMono target)
    {
        if (!target)
            return;
        target.Hit(origin);
        if (weapon.hitSound)
            AudioManager.Play(weapon.hitSound, -1, 1f, 2f, target.Pos);
    }
}
