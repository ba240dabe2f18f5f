/*
 * A tabbed panel pairs each button with the text page at the same child index. Clicking one
 * highlights it and shows only its page, and the panel opens on the last tab.
 */
using UnityEngine;

public class UpdateWnd : WindowRoot<UpdateWnd>
{
    [SerializeField] private Transform TextGroup;
    [SerializeField] private Transform ButtonGroup;

    protected override void FirstInitWnd()
    {
        for (int i = 0; i < ButtonGroup.childCount; i++)
        {
            // The for-loop variable is shared by all the closures, so each lambda needs its own
            // copy. Otherwise every button would pass childCount.
            int index =i;
            WndRootTool.SetClick(ButtonGroup.GetChild(i), () => { Click(index); });
        }
    }

    protected override void InitWnd()
    {
        Click(ButtonGroup.childCount-1);
    }

    void Click(int index)
    {
        for (int i = 0; i < ButtonGroup.childCount; i++)
        {
            if(i == index)
            {
                // The selected tab gets a dark background and white label, and the others get the
                // reverse. TextGroup needs at least as many children as ButtonGroup.
                WndRootTool.SetColor(ButtonGroup.GetChild(i), new Color(0.233f, 0.3f, 0.415f));
                WndRootTool.SetColor(ButtonGroup.GetChild(i).GetChild(0), new Color(1f, 1f, 1f));
                WndRootTool.SetActive(TextGroup.GetChild(i));
            }
            else
            {
                WndRootTool.SetColor(ButtonGroup.GetChild(i), new Color(1f, 1f, 1f));
                WndRootTool.SetColor(ButtonGroup.GetChild(i).GetChild(0), new Color(0.024f, 0.12f, 0.275f));
                WndRootTool.SetActive(TextGroup.GetChild(i), false);
            }
        }
    }
}
