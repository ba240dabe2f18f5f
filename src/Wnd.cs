/*
 * WindowRoot is the base for singleton UI windows. SetWndState switches the GameObject. The first
 * activation wires the Jump buttons and runs FirstInitWnd once, every activation runs InitWnd, and
 * every deactivation runs UnInitWnd. The static WndState and State members reach the singleton
 * instance, and the Wnd interface lets jump buttons switch any window without knowing its type.
 */
using System.Collections.Generic;
using UnityEngine;

public interface Wnd
{
    /// <summary>
    /// With no argument, the call activates the window.
    /// </summary>
    void SetWndState(bool isActive=true);
}
public class WindowRoot<T> : Singleton<T>, Wnd where T : WindowRoot<T>
{
    [System.Serializable]
    protected class JumpInfo
    {
        public Transform button;
        public Transform window;
        public bool state;
    }

    [SerializeField] protected List<JumpInfo> Jump;

    /// <summary>
    /// The flag marks that one-time setup has run.
    /// </summary>
    protected bool already;

    public void SetWndState(bool isActive = true)
    {
        // InitWnd or UnInitWnd still runs even if the window was already in the requested state.
        if (gameObject.activeSelf != isActive)
            gameObject.SetActive(isActive);
        if (isActive)
        {
            if (!already)
            {
                // The flag is set before FirstInitWnd, so a nested activation during setup does
                // not repeat it.
                already = true;
                SetJump();
                FirstInitWnd();
            }
            InitWnd();
        }
        else
        {
            UnInitWnd();
        }
    }

    public static void WndState(bool isActive = true)
    {
        Instance.SetWndState(isActive);
    }
    
    public static bool State => Instance.gameObject.activeSelf;

    protected virtual void FirstInitWnd() { }
    protected virtual void InitWnd() { }
    protected virtual void UnInitWnd() { }

    protected void CloseWnd()
    {
        SetWndState(false);
    }

    /// <summary>
    /// With wait true, the animation plays only once the current state on layer 0 has reached
    /// normalizedTime 1. The return value reports whether it played.
    /// </summary>
    protected bool PlayAnim(string name, bool wait = false, int layer = 0)
    {
        if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 || !wait)
        {
            GetComponent<Animator>().Play(name, layer);
            return true;
        }
        else
        {
            return false;
        }
    }

    private void SetJump()
    {
        foreach (var item in Jump)
        {
            // Each entry's button sets its target window to the entry's state through the Wnd
            // interface.
            WndRootTool.SetClick(item.button, () => {

                item.window.GetComponent<Wnd>().SetWndState(item.state);
            });
        }
    }
}
