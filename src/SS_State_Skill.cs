/// <summary>
/// Another enemy state under the Show id; entering, ticking and exiting perform no work.
/// </summary>
public class SS_State_Skill : EnemyStateBase
{
    public SS_State_Skill(EnemyController unit) : base(unit, UnitState.Show)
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
