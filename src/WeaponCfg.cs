/*
 * Weapon and bullet stats edited as an asset: firing timing, lock range, damage, bullet motion,
 * explosion and sounds. Range gives the distance a bullet covers in its lifetime, never less than
 * 0.5. The copy constructor produces a separate object carrying the same values.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BUD_", menuName = "数据/子弹")]
public class WeaponCfg : ScriptableObject
{
    #region 字段
    [CustomLabel("前摇系数")]
    public float preTime;
    [CustomLabel("锁定范围")]
    public float lockRange;
    [CustomLabel("攻击速度")]
    public float attackSpeed;
    [CustomLabel("子弹类型")]
    public BulletState type;
    [CustomLabel("资源路径")]
    public string resPath;
    [CustomLabel("伤害")]
    public int damage;
    [CustomLabel("对建筑加成")]
    public int buildDamage;
    [CustomLabel("初始偏移")]
    public float bulletOffset;
    [CustomLabel("能被阻挡")]
    public bool canBlock;
    [CustomLabel("能够反射")]
    public bool canReflex;
    [CustomLabel("击退力度")]
    public float repelRange;
    [CustomLabel("发射音效")]
    public AudioClip emitSound;
    [CustomLabel("命中音效")]
    public AudioClip hitSound;
    [CustomLabel("速度")]
    public float bulletSpeed = 1;
    [CustomLabel("口径")]
    public float bulletSize = 1;
    [CustomLabel("持续时间")]
    public float bulletDuration = 1;
    [CustomLabel("伤害范围")]
    public float damageRange = 0.5f;
    [Space(20)]
    [CustomLabel("曲率/弧度")]
    [Tooltip("对于榴弹是曲率，对于霰弹是弧度,注意弧度是两边的，也就是要/2")]
    public float curveCoefficient;
    [CustomLabel("空爆")]
    public bool isSkyExp;
    [CustomLabel("最短爆炸时间(标准化后)")]
    public float minExpScale;
    [HideInInspector]
    public float scale = 1;
    #endregion
    #region 属性
    /// <summary>
    /// 最大范围
    /// </summary>
    public float Range => Mathf.Max(bulletSpeed * bulletDuration, 0.5f);
    #endregion
    #region 构造
    /// <summary>
    /// Copies each field one by one, so later changes to the copy leave the source untouched. The
    /// AudioClip fields still refer to the same clips.
    /// </summary>
    public WeaponCfg(WeaponCfg cfg)
    {
        this.preTime = cfg.preTime;
        this.lockRange = cfg.lockRange;
        this.attackSpeed = cfg.attackSpeed;
        this.resPath = cfg.resPath;
        this.damage = cfg.damage;
        this.buildDamage = cfg.buildDamage;
        this.repelRange = cfg.repelRange;
        this.emitSound = cfg.emitSound;
        this.hitSound = cfg.hitSound;
        this.bulletSpeed = cfg.bulletSpeed;
        this.bulletSize = cfg.bulletSize;
        this.bulletOffset = cfg.bulletOffset;
        this.canBlock = cfg.canBlock;
        this.canReflex = cfg.canReflex;
        this.bulletDuration = cfg.bulletDuration;
        this.damageRange = cfg.damageRange;
        this.scale = cfg.scale;
        this.type = cfg.type;
        this.curveCoefficient = cfg.curveCoefficient;
        this.isSkyExp = cfg.isSkyExp;
        this.minExpScale = cfg.minExpScale;
    }
    public WeaponCfg()
    {
    }
    #endregion
}
