/// <summary>
/// Extends UnitCfg with enemy data; enemyType chooses which state machine FsmSystem.CreateEnemyFsm
/// builds.
/// </summary>
public class EnemyCfg : UnitCfg
{
    public EnemyType enemyType;
    public WeaponCfg weapon;
    /// <summary>
    /// 最早出现的天数
    /// </summary>
    public int earliest;
    public bool onlyRedNights;
    public float probability;
    public float weight;
}
