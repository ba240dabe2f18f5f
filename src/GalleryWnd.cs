/*
 * The gallery has six ending slots. Each time it opens, every slot whose end flag is set in the
 * archive gets a white image and its cover child hidden.
 */
using UnityEngine;

public class GalleryWnd : WindowRoot<GalleryWnd>
{
    [SerializeField] private Transform toFront;
    [SerializeField] private Transform GridRoot;

    protected override void FirstInitWnd()
    {
        WndRootTool.SetClick(toFront, () => { FrontWnd.WndState(); WndState(false); });
    }

    protected override void InitWnd()
    {
        // Slots are only ever unlocked here, never reset to locked.
        for (int i = 0; i < 6; i++)
        {
            if (ArchivesData_SO.playArchive.end[i])
            {
                WndRootTool.SetColor(GridRoot.GetChild(i).GetChild(0), Color.white);
                WndRootTool.SetActive(GridRoot.GetChild(i).GetChild(0).GetChild(0), false);
            }
        }
    }
}
