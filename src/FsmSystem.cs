/*
 * A finite state machine keyed by an enum. Create registers each state under its Id and gives it a
 * reference back to the machine. Trans calls Exit on the old state and Enter on the new one,
 * passing the previous id. Update calls In only while the current state's Verify returns true.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 有限状态机,没有状态类的id没有行为
/// </summary>
public class FsmSystem<T> where T : Enum
{
    private Dictionary<T, IState<T>> states = new Dictionary<T, IState<T>>();
    private IState<T> current;
    private T currentId;

    public void Trans(T id, bool force)
    {
        // A repeated id is ignored unless force is set or no state is current.
        if (!force && current != null && id.Equals(currentId))
            return;
        // The old id is kept so Enter can tell where the machine came from; the first transition
        // passes the enum's default.
        T oldId = currentId;
        current?.Exit();
        currentId = id;
        // An id with no registered state leaves current null, so Update does nothing until the
        // next Trans.
        states.TryGetValue(id, out current);
        current?.Enter(oldId);
    }

    public void Update()
    {
        if (current != null && current.Verify())
            current.In();
    }

    #region 创建
    private static FsmSystem<UnitState> Create(params IState<UnitState>[] list)
    {
        var fsm = new FsmSystem<UnitState>();
        foreach (var item in list)
        {
            item.Fsm = fsm;
            // If two states share an Id, the later one replaces the earlier.
            fsm.states[item.Id] = item;
        }
        return fsm;
    }
    public static FsmSystem<UnitState> CreatePlayerFsm(PlayerController unit)
    {
        return Create(new PlayerState_Rest(unit), new PlayerState_Move(unit), new PlayerState_Attack(unit), new PlayerState_Drive(unit), new PlayerState_Surrender(unit));
    }
    public static FsmSystem<UnitState> CreateStudentFsm(StudentController unit)
    {
        return Create(new StudentState_Rest(unit), new StudentState_Move(unit), new StudentState_Attack(unit), new StudentState_Work(unit), new StudentState_Flee(unit));
    }
    public static FsmSystem<UnitState> CreateEnemyFsm(EnemyController unit)
    {
        // unit.attribute must be an EnemyCfg, or the cast throws. Prey gets no attack state, and
        // Boss adds two extra states.
        switch (((EnemyCfg)unit.attribute).enemyType)
        {
            case EnemyType.Prey:
                return Create(new PreyState_Move(unit), new EnemyState_Surrender(unit));
            case EnemyType.Patrol:
                return Create(new EnemyState_Patrol(unit), new EnemyState_Attack(unit), new EnemyState_Surrender(unit));
            case EnemyType.Boss:
                return Create(new EnemyState_Move(unit), new EnemyState_Attack(unit), new EnemyState_Surrender(unit), new SS_State_Grand(unit), new SS_State_Skill(unit));
            default:
                return Create(new EnemyState_Move(unit), new EnemyState_Attack(unit), new EnemyState_Surrender(unit));
        }
    }
    #endregion
}
