/*
 * Runs callbacks after a delay, optionally repeating. CreateTimer adds a LogicTimer. Update,
 * called once per frame, passes the game time since its previous call to each active timer and
 * drops finished ones. RemoveTimer matches timers by callback through LogicTimer's == operator
 * with an Action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
//计时器系统
public class TimerSystem
{
    float tick, lastTime;
    private List<LogicTimer> list;
    public TimerSystem()
    {
        tick = Time.deltaTime;
        lastTime = Time.time;
        list = new List<LogicTimer>();
    }
    public void Update()
    {
        tick = Time.time - lastTime;
        lastTime = Time.time;
        for (int i = 0, count = list.Count; i < count; i++)
        {
            if (list[i].isAction)
            {
                list[i].TickTimer(tick);
            }
            else
            {
                list.Remove(list[i]);
                i--;
                count--;
            }
        }
    }
    public void CreateTimer(Action cb, float waitTime,int counter, Action prgcb = null)
    {
        // A count of 0 registers nothing; a negative count moves away from zero, so that timer
        // repeats until removed.
        if (counter == 0) return;
        LogicTimer logicTimer = new LogicTimer(cb, waitTime, counter, prgcb);
        list.Add(logicTimer);
    }
    public void RemoveTimer(Action cb)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // This compares the stored delegate with cb, so pass the same delegate that was
            // registered.
            if (list[i] == cb)
            {
                list.RemoveAt(i--);
            }
        }
    }
}
public class LogicTimer
{
    float timeMax;
    float timeNow;
    float timeStart;
    Action cb;
    Action prgcb;
    public int counter;

    public bool isAction = true;

    /// <summary>
    /// 定时回调工具
    /// </summary>
    /// <param name="time">计时器时间</param>
    /// <param name="counter">最大计时</param>
    public LogicTimer(Action cb, float time, int counter, Action prgcb = null)
    {
        timeMax = timeNow = time;
        this.cb = cb;
        this.prgcb = prgcb;
        this.counter = counter;
        timeStart = Time.time;

    }
    public void TickTimer(float tick)
    {
        if (timeNow > 0)
        {
            // prgcb fires on every tick while running. At zero the counter drops, and a nonzero
            // count reloads the full interval, losing any overshoot, before cb runs. With counter
            // 3, cb runs three times and then the timer stops.
            prgcb?.Invoke();
            timeNow -= tick;
            if (timeNow <= 0)
            {
                if (--counter != 0)
                    timeNow = timeMax;
                else
                    isAction = false;
                cb?.Invoke();
            }
        }
    }
    public override bool Equals(object obj) => base.Equals(obj);
    public override int GetHashCode() => base.GetHashCode();
    public override string ToString() => base.ToString();
    public static bool operator ==(LogicTimer a, Action b) => a.cb == b;
    public static bool operator !=(LogicTimer a, Action b) => a.cb != b;
}
