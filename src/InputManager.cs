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
}
