/// <summary>
/// Enemy state under the Show id whose enter, tick and exit hooks do nothing.
/// </summary>
public class SS_State_Obstacle : EnemyStateBase
{
    public SS_State_Obstacle(EnemyController unit) : base(unit, UnitState.Show)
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
