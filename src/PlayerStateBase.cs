/// <summary>
/// Base for player states: holds the PlayerController, valid while it is set, active when its State
/// equals this id.
/// </summary>
public abstract class PlayerStateBase : Unit_State_Base
{
    protected PlayerController unit;

    protected PlayerStateBase(PlayerController unit, UnitState id) : base(id)
    {
        this.unit = unit;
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
