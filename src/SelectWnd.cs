/*
 * A long-press choice window offers up to four items. Creat fills the item images, hides unused
 * slots, stores the callback and opens the window. While it is open, GameRoot is in the Select
 * state and the guide window is hidden. Update finds press and release edges against the
 * LateUpdate snapshot, shows a progress image while an item is held, and after one second of
 * holding passes the item's index to the callback and closes.
 */
using UnityEngine;

public class SelectWnd : WindowRoot<SelectWnd>
{
    [SerializeField] private Transform groupRoot;

    [DisplayOnlyRun] private int nowSelectItem;
    [DisplayOnlyRun] private float nowSelectTime;
    private int itemCount;
    private System.Action<int> cb;
    private bool[] itemstate;
    protected override void FirstInitWnd()
    {
        // The snapshot covers every child, not only the itemCount in use, so edge detection always
        // has a previous value.
        itemstate = new bool[groupRoot.childCount];
    }

    protected override void InitWnd()
    {
        GameRoot.GameState = WindowState.Select;
        if(GuideWnd.State) GuideWnd.WndState(false);
    }
    protected override void UnInitWnd()
    {
        GameRoot.GameState = WindowState.Game;
        // The guide window comes back only if a guide is still active.
        if (GuideController.HaveGuide) GuideWnd.WndState(true);
    }
    private bool itemState(int index)
    {
        return groupRoot.GetChild(index).GetComponent<ButtonPressDetector>().isButtonPressed;
    }
    private void LateUpdate()
    {
        for (int i = 0; i < itemstate.Length; i++)
        {
            itemstate[i] = itemState(i);
        }
    }
    private void Update()
    {
        for (int i = 0; i < itemCount; i++)
        {
            bool state = itemState(i);
            if (!itemstate[i] && state)
            {
                // wndActive
                WndRootTool.SetActive(groupRoot.GetChild(i).GetChild(2));
                // One timer is shared by all items and restarts on each new press.
                nowSelectItem = i;
                nowSelectTime = 0;
            }
            else if (itemstate[i] && !state)
            {
                // wndDisactive 
                WndRootTool.SetActive(groupRoot.GetChild(i).GetChild(2), false);
            }
            // 在长按范围中
            else if (state)
            {
                // 持续计时在长按范围中，持续1秒，提交选择
                nowSelectTime += Time.deltaTime;
                // fillAmount is the held time in seconds, so the ring fills exactly when selection
                // fires at 1 second. For example, 0.5 s shows half.
                WndRootTool.GetImage(groupRoot.GetChild(i).GetChild(2).GetChild(0)).fillAmount = nowSelectTime;
                if (nowSelectTime >= 1)
                {
                    Select();
                }
            }
        }
    }
    private void Select()
    {
        cb(nowSelectItem);
        WndState(false);
    }

    public static void Creat(Sprite[] image, System.Action<int> cb)
    {
        Instance.cb = cb;
        Instance.itemCount = image.Length;
        int i = 0;
        for (int l = image.Length; i < l; i++)
        {
            WndRootTool.GetImage(Instance.groupRoot.GetChild(i).GetChild(1)).sprite = image[i];
            WndRootTool.SetActive(Instance.groupRoot.GetChild(i));
            WndRootTool.SetActive(Instance.groupRoot.GetChild(i).GetChild(2), false);
        }
        // Slots from image.Length up to index 3 are hidden.
        for (; i < 4; i++)
        {
            WndRootTool.SetActive(Instance.groupRoot.GetChild(i), false);
        }
        WndState();
    }
}
