/*
 * Pairs a list of keys with the window state in which those keys count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一项输入的按键与生效界面
/// </summary>
[Serializable]
public class InputItem
{
    public List<KeyCode> keys;
    public WindowState state;
}
