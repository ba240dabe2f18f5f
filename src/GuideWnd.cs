/*
 * SetVis hides every guide entry, then shows only the listed indexes. Each shown entry gets its
 * paired text, if any, and its Idle animation restarted from the first frame.
 */
using UnityEngine;

public class GuideWnd : WindowRoot<GuideWnd>
{
    public Animator[] list;

    public static void SetVis(int[] list, string[] text)
    {
        int childCount = Instance.transform.childCount;
        // This loop runs by the window's child count, so list must hold at least that many
        // animators.
        for (int i = 0; i < childCount; i++)
        {
            WndRootTool.SetActive(Instance.list[i].transform, false);
        }
        childCount = list.Length;
        for (int i = 0; i < childCount; i++)
        {
            WndRootTool.SetActive(Instance.list[list[i]].transform, true);
            // text runs parallel to list, and a null or empty entry keeps the label already shown.
            if (!string.IsNullOrEmpty(text[i]))
            {
                WndRootTool.SetText(Instance.list[list[i]].transform.GetChild(1), text[i]);
            }
            Instance.list[list[i]].Play("Idle", 0, 0f);
        }
    }
}
