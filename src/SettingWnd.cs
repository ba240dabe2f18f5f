/*
 * A pause menu freezes time while open, with a settings page for display mode, music and sound
 * volume. The controls read their start values from the player archive. Edits are staged in
 * changeList and written to the archive only by Save, which then calls Apply(true). Back and the
 * third header button run discard, which resets every control from the archive, and then drop the
 * staged edits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingWnd : WindowRoot<SettingWnd>
{
    public Transform menu;
    public Transform setting;

    public static ArchivesData_SO PlayData => ArchivesData_SO.playArchive;
    private Dictionary<string, float> changeList = new Dictionary<string, float>();
    private System.Action discard;

    protected override void FirstInitWnd()
    {
        // 返回
        WndRootTool.SetClick(setting.GetChild(0).GetChild(0), () => {

            WndRootTool.SetActive(setting, false);
            WndRootTool.SetActive(menu);
            // Resetting a control's value fires its onValueChanged listener, which stages the
            // value again. That is why Clear must come after discard.
            discard?.Invoke();
            changeList.Clear();
        });
        // 保存
        WndRootTool.SetClick(setting.GetChild(0).GetChild(1), () => {

            WndRootTool.SetActive(setting, false);
            WndRootTool.SetActive(menu);

            // Staged values go through the archive's string indexer, and Apply(true) follows.
            foreach (var item in changeList)
            {
                PlayData[item.Key] = item.Value;
            }
            changeList.Clear();

            PlayData.Apply(true);
        });
        WndRootTool.SetClick(setting.GetChild(0).GetChild(2), () => {

            WndRootTool.SetActive(setting, false);
            WndRootTool.SetActive(menu);
            discard?.Invoke();
            changeList.Clear();
        });
        // 设置
        WndRootTool.SetClick(menu.GetChild(1).GetChild(0), () => {

            WndRootTool.SetActive(menu, false);
            WndRootTool.SetActive(setting);
        });
        // 退出游戏
        WndRootTool.SetClick(menu.GetChild(1).GetChild(1), () => {

            WndManager.OnExitGame();
        });

        // FirstInitWnd runs once, so each control gets exactly one listener and one discard
        // handler.
        SettingItem(0, BtnItemType.Dropdown, "ShowMode");
        SettingItem(1, BtnItemType.Slider, "V_Music");
        SettingItem(2, BtnItemType.Slider, "V_Sound");
    }

    protected override void InitWnd()
    {
        WndRootTool.SetActive(menu);
        WndRootTool.SetActive(setting, false);
        // timeScale 0 stops time-scaled updates until UnInitWnd restores 1.
        Time.timeScale = 0;
    }
    protected override void UnInitWnd()
    {
        Time.timeScale = 1;
    }
    enum BtnItemType
    {
        Dropdown,
        Toggle,
        Slider
    }
    /// <summary>
    /// The control at setting/1/index/0 is loaded from the archive key, registered with discard,
    /// and wired so that each change stages the latest value under that key and calls ExtraEffect
    /// for a live preview.
    /// </summary>
    private void SettingItem(int index, BtnItemType type, string itemName, System.Action<float> ExtraEffect = null)
    {
        Transform item = setting.GetChild(1).GetChild(index).GetChild(0);
        switch (type)
        {
            case BtnItemType.Dropdown:
                var dropdown = item.GetComponent<Dropdown>();
                // The stored float is truncated to the dropdown's option index.
                dropdown.value = (int)PlayData[itemName];
                discard += () => dropdown.value = (int)PlayData[itemName];
                dropdown.onValueChanged.AddListener((value) => {

                    if (!changeList.ContainsKey(itemName))
                        changeList.TryAdd(itemName, value);
                    else
                        changeList[itemName] = value;

                    ExtraEffect?.Invoke(value);
                });
                break;
            case BtnItemType.Toggle:
                var toggle = item.GetComponent<Toggle>();
                // Toggles are stored as 1 or 0 and read back as on when the value is above zero.
                toggle.isOn = (PlayData[itemName] > 0);
                discard += () => toggle.isOn = (PlayData[itemName] > 0);
                toggle.onValueChanged.AddListener((value) => {

                    if (!changeList.ContainsKey(itemName))
                        changeList.TryAdd(itemName, value ? 1 : 0);
                    else
                        changeList[itemName] = value ? 1 : 0;

                    ExtraEffect?.Invoke(value ? 1 : 0);
                });
                break;

            case BtnItemType.Slider:
                var slider = item.GetComponent<Slider>();
                slider.value = PlayData[itemName];
                discard += () => slider.value = PlayData[itemName];
                slider.onValueChanged.AddListener((value) => {

                    if (!changeList.ContainsKey(itemName))
                        changeList.TryAdd(itemName, value);
                    else
                        changeList[itemName] = value;

                    ExtraEffect?.Invoke(value);
                });
                break;
            default:
                break;
        }
    }
}
