/// <summary>
/// Base for enemy states: holds the controller and its EnemyCfg, valid while a unit is set, active
/// when the unit's State matches this id.
/// </summary>
public abstract class EnemyStateBase : Unit_State_Base
{
    protected EnemyController unit;
    protected EnemyCfg attribute;

    protected EnemyStateBase(EnemyController unit, UnitState id) : base(id)
    {
        this.unit = unit;
        attribute = (EnemyCfg)unit.attribute;
    }

    public override bool Verify()
    {
        return unit != null;
    }

    public override bool IsAction()
    {
        return unit.State == _id;
    }
}
