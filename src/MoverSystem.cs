/*
 * Moves transforms toward target points over time. CreateMover registers one LogicMover per
 * transform, replacing any earlier one. Update, called once per frame, measures the game time
 * since its last call, advances each active mover and drops finished ones. A mover stops within
 * 0.1 units of its target or after maximum seconds of motion, then snaps into place and runs its
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
//移动器系统
public class MoverSystem
{
    float tick, lastTime;
    private List<LogicMover> list;
    public MoverSystem()
    {
        tick = Time.deltaTime;
        lastTime = Time.time;
        list = new List<LogicMover>();
    }
    public void Update()
    {
        // tick spans the time between Update calls, so the first step covers the time since
        // construction.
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
    public void CreateMover(Transform transform, Vector3 position, float speed,float maximum, Action<Transform> callback)
    {
        for (int i = 0, count = list.Count; i < count; i++)
        {
            if (list[i].transform == transform)
            {
                list.Remove(list[i]);
                break;
            }
        }
        // Speed 0 places the transform at once, with no callback.
        if (speed == 0)
        {
            transform.position = position;
            return;
        }
        LogicMover logicMover = new LogicMover(transform, position, speed, maximum, callback);
        list.Add(logicMover);
    }
    public void RemoveMover(Transform transform)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].transform == transform)
            {
                list.RemoveAt(i--);
            }
        }
    }
}
//数字移动机器
public class LogicMover
{
    float speed;
    Vector3 position;
    public Transform transform;
    public bool isAction;
    float maximum;
    float time;
    Action<Transform> callback;
    /// <summary>
    /// 数字移动机
    /// </summary>
    public LogicMover(Transform transform, Vector3 position, float speed,float maximum, Action<Transform> callback)
    {
        this.transform = transform;
        this.position = position;
        this.speed = speed;
        isAction = true;
        this.callback = callback;
        this.maximum = maximum;
    }
    public void TickTimer(float tick)
    {
        // A destroyed transform ends the mover without a callback.
        if (transform == null)
        {
            isAction = false;
            return;
        }
        // time grows only while moving: speed 5 toward a point 2 units away with maximum 0.3 snaps
        // after about 1.5 units of travel.
        if (Dis > 0.1f)
        {
            time += tick;
            transform.position = Vector3.MoveTowards(transform.position, position, speed * tick);
        }
        if (Dis <= 0.1f || (maximum > 0 && time > maximum))
        {
            transform.position = position;
            isAction = false;
            callback?.Invoke(transform);
        }
    }
    float Dis => Vector3.Distance(transform.position, position);
}
