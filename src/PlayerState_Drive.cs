/// <summary>
/// Player state registered under the Work id; its enter, tick and exit hooks do nothing.
/// </summary>
public class PlayerState_Drive : PlayerStateBase
{
    public PlayerState_Drive(PlayerController unit) : base(unit, UnitState.Work)
    {
    }

    public override void Enter(UnitState oldId)
    {
    }

    public override void Exit()
    {
    }

    public override void In()
    {
    }
}
