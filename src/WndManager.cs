/*
 * Sets up the UI canvas and the top-level window flow: windows start hidden, ReStart shows the
 * front window with its music, and Escape or F10 opens settings.
 */
using BaseLibrary;
using UnityEngine;


public class WndManager : Singleton<WndManager>
{
    public Canvas canvas;
    public static bool blockClick { get => BlockClick; set => BlockClick = value; }
    public static bool BlockClick = false;
    protected override void AfterAwake()
    {
        // Each child is switched on once between two offs, so each window's scripts run their
        // activation callbacks once before it ends hidden.
        for (int i = 0, count = canvas.transform.childCount; i < count; i++)
        {
            canvas.transform.GetChild(i).gameObject.SetActive(false);
            canvas.transform.GetChild(i).gameObject.SetActive(true);
            canvas.transform.GetChild(i).gameObject.SetActive(false);
        }
        ArchivesData_SO.playArchive.Apply(false);
    }
    public void Start()
    {
        ReStart();
    }
    public static void ReStart()
    {
        FrontWnd.WndState(true);
        PEInputWnd.WndState(false);
        DayWnd.WndState(false);
        AudioManager.PlayBGM("Signal of Abydos", true, 0.8f);
    }
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.F10))
        {
            SettingWnd.WndState(true);
        }
    }
    /// <summary>
    /// 结束程序的工具函数
    /// </summary>
    public static void OnExitGame()
    {
        Application.Quit();
    }
}
