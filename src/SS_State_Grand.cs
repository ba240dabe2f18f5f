/// <summary>
/// Enemy state under the Rest id that only plays the Rest animation on entry.
/// </summary>
public class SS_State_Grand : EnemyStateBase
{
    public SS_State_Grand(EnemyController unit) : base(unit, UnitState.Rest)
    {
    }

    public override void Enter(UnitState oldId)
    {
        unit.anim.Play("Rest");
    }

    public override void Exit()
    {

    }

    public override void In()
    {
    }
}
