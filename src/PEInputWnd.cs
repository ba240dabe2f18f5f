/*
 * On-screen left, right and down buttons serve as an input source. Get reads the live pressed
 * state. LateUpdate snapshots each button at the end of the frame, so GetDown and GetUp can
 * compare the live state with the previous frame's snapshot to detect a press or release edge.
 */
using UnityEngine;


public class PEInputWnd : WindowRoot<PEInputWnd>
{
    public ButtonPressDetector left;
    public ButtonPressDetector right;
    public ButtonPressDetector down;

    public bool leftState;
    public bool rightState;
    public bool downState;

    protected override void FirstInitWnd()
    {
    }
    protected override void InitWnd()
    {
        base.InitWnd();
    }

    /// <summary>
    /// Any InputState other than Left, Right or Down returns false here and in GetUp and GetDown.
    /// </summary>
    public static bool Get(InputState input)
    {
        switch (input)
        {
            case InputState.Left:   return Instance.left.isButtonPressed;
            case InputState.Right:  return Instance.right.isButtonPressed;
            case InputState.Down:   return Instance.down.isButtonPressed;
        }
        return false;
    }
    /// <summary>
    /// This runs after all Update calls, so the fields hold last frame's state during the next
    /// frame's Update.
    /// </summary>
    private void LateUpdate()
    {
        leftState = Instance.left.isButtonPressed;
        rightState = Instance.right.isButtonPressed;
        downState = Instance.down.isButtonPressed;
    }
    public static bool GetUp(InputState input)
    {
        switch (input)
        {
            // Released means the button was pressed in last frame's snapshot and is not pressed
            // now.
            case InputState.Left: return !(Instance.left.isButtonPressed) && Instance.leftState;
            case InputState.Right: return !(Instance.right.isButtonPressed) && Instance.rightState;
            case InputState.Down: return !(Instance.down.isButtonPressed) && Instance.downState;
        }
        return false;
    }
    public static bool GetDown(InputState input)
    {
        switch (input)
        {
            // Pressed means the button is down now but was up in last frame's snapshot.
            case InputState.Left: return Instance.left.isButtonPressed && !(Instance.leftState);
            case InputState.Right: return Instance.right.isButtonPressed && !(Instance.rightState);
            case InputState.Down: return Instance.down.isButtonPressed && !(Instance.downState); 
        }
        return false;
    }
}
