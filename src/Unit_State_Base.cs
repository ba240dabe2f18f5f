/// <summary>
/// 单位状态基类
/// </summary>
public abstract class Unit_State_Base : IState<UnitState>
{
    protected UnitState _id;

    /// <summary>
    /// Subclasses pass their fixed UnitState here; Id exposes it, and subclasses read _id directly,
    /// as StudentState_Work does when re-entering.
    /// </summary>
    protected Unit_State_Base(UnitState id)
    {
        _id = id;
    }

    public UnitState Id => _id;
    public FsmSystem<UnitState> Fsm { get; set; }

    public abstract void Enter(UnitState oldId);
    public abstract void In();
    public abstract void Exit();
    public abstract bool Verify();
    /// <summary>
    /// 单位当前是否处于该状态
    /// </summary>
    public abstract bool IsAction();
}
