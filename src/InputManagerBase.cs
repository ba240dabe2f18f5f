/*
 * Get, GetDown and GetUp check OtherInput first. Failing that, they look for any entry for the
 * action whose window state equals the current one and whose keys include one that passes the
 * matching Input check. An action may have several entries, and any one of them is enough.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 输入管理,按键只在其界面状态下生效
/// </summary>
public abstract class InputManagerBase<TInput, TWindow> : Singleton<InputManagerBase<TInput, TWindow>>
{
    [SerializeField] protected List<KVP<TInput, InputItem>> inputList;

    protected abstract TWindow NowWindowState();
    /// <summary>
    /// 其他输入源 mode: 0按住 1按下 2抬起
    /// </summary>
    protected virtual bool OtherInput(TInput input, int mode) => false;

    public static bool Get(TInput input) => Check(input, Input.GetKey, 0);
    public static bool GetDown(TInput input) => Check(input, Input.GetKeyDown, 1);
    public static bool GetUp(TInput input) => Check(input, Input.GetKeyUp, 2);

    private static bool Check(TInput input, Predicate<KeyCode> key, int mode)
    {
        // OtherInput short-circuits the key check, and the current window state is read again for
        // each matching entry.
        return Instance.OtherInput(input, mode) || Instance.inputList.Exists(item => item.key.Equals(input)
            && Equals(item.value.state, Instance.NowWindowState()) && item.value.keys.Exists(key));
    }
}
