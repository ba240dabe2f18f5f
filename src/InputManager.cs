/*
 * Reports GameRoot's window state to the base manager and, for on-screen buttons, asks PEInputWnd:
 * mode 0 reads held state, 1 a press, anything else a release.
 */
using BaseLibrary;
using System.Collections.Generic;
using UnityEngine;

public class InputManager : InputManagerBase<InputState, WindowState>
{
    public WindowState nowState;
    public List<KVP<InputState,InputItem>> InputList => inputList;

    protected override WindowState NowWindowState()
    {
        return GameRoot.GameState;
    }
    /// <summary>
    /// 屏幕按钮
    /// </summary>
    protected override bool OtherInput(InputState input, int mode)
    {
        return mode == 0 ? PEInputWnd.Get(input) : mode == 1 ? PEInputWnd.GetDown(input) : PEInputWnd.GetUp(input);
    }
}
