/*
 * Awake records this object as the static Instance, last one wins, then calls AfterAwake.
 */
using UnityEngine;

/// <summary>
/// 单例
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    public static T Instance { get; private set; }

    protected void Awake()
    {
        Instance = (T)this;
        AfterAwake();
    }

    protected virtual void AfterAwake() { }
}
