using System;
using System.Collections.Generic;
using UnityEngine;
//计时器系统
public class TimerSystem
{
    float tick, lastTime;
    private List<LoginTimer> list;
    public TimerSystem()
    {
        tick = Time.deltaTime;
        lastTime = Time.time;
        list = new List<LoginTimer>();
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
        if (counter == 0) return;
        LoginTimer loginTimer = new LoginTimer(cb, waitTime, counter, prgcb);
        list.Add(loginTimer);
    }
    public void RemoveTimer(Action cb)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == cb)
            {
                list.RemoveAt(i--);
            }
        }
    }
}
public class LoginTimer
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
    public LoginTimer(Action cb, float time, int counter, Action prgcb = null)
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
    public static bool operator ==(LoginTimer a, Action b) => a.cb == b;
    public static bool operator !=(LoginTimer a, Action b) => a.cb != b;
}
