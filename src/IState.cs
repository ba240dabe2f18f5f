/*
 * State contract for FsmSystem, keyed by an enum id, with enter, in, exit and verify hooks.
 */
using System;
public interface IState<T> where T:Enum
{
    T Id { get;}
    FsmSystem<T> Fsm { get; set; }

    void Enter(T id);
    void In();
    void Exit();
    bool Verify();
}
