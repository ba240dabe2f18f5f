/*
 * Shows the window through WndState, then writes the day number into its first Text child.
 */
using UnityEngine.UI;

/// <summary>
/// 天数
/// </summary>
public class DayWnd : WindowRoot<DayWnd>
{
    public static void Refresh(int day)
    {
        WndState();
        Instance.GetComponentInChildren<Text>().text = day.ToString();
    }
}
