/*
 * Named float counters keyed by string; reading a missing key stores and returns 0, so any key can
 * be incremented without setting it first.
 */
using System.Collections.Generic;
using UnityEngine;

//基于时间的计数器
public class CounterSystem
{
    Dictionary<string, float> counter = new Dictionary<string,float>();
    public float this[string key]
    {
        get
        {
            if(counter.TryGetValue(key, out var value))
            {
                return value;
            }
            else
            {
                counter[key] = 0;
                return 0;
            }
        }
        set
        {
            counter[key] = value;
        }
    }
}
