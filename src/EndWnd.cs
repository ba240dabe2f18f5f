/*
 * Finish sets start, records the ending in the archive and saves only the settings, then shows the
 * window with the ending's label as its title. The back button clears start, closes the window and
 * calls WndManager.ReStart.
 */
using System.Reflection;
using UnityEngine;

/// <summary>
/// 结局
/// </summary>
public class EndWnd : WindowRoot<EndWnd>
{
    /// <summary>
    /// 结局中,战斗停止
    /// </summary>
    public static bool start;
    [SerializeField] private Transform title;
    [SerializeField] private Transform back;

    protected override void FirstInitWnd()
    {
        WndRootTool.SetClick(back, () =>
        {
            start = false;
            CloseWnd();
            WndManager.ReStart();
        });
    }

    public static void Finish(GameEnd end)
    {
        start = true;
        ArchivesData_SO.playArchive.end[(int)end] = true;
        // Save(true) writes the file without collecting battle state.
        ArchivesData_SO.Save(true);
        WndState();
        // Every GameEnd member needs a CustomLabelAttribute; otherwise this line throws.
        WndRootTool.SetText(Instance.title, typeof(GameEnd).GetField(end.ToString()).GetCustomAttribute<CustomLabelAttribute>().name);
    }
}
