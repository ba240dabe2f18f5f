/*
 * Short UI helpers: each fetches one component from the given transform (Button, Text, Graphic or
 * Image) to wire a click, set text or colour, or return it; SetActive toggles the object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 界面工具
/// </summary>
public static class WndRootTool
{
    public static void SetClick(Transform trans, Action action) => trans.GetComponent<Button>().onClick.AddListener(action.Invoke);

    public static void SetText(Transform trans, string text) => trans.GetComponent<Text>().text = text;

    public static void SetColor(Transform trans, Color color) => trans.GetComponent<Graphic>().color = color;

    public static void SetActive(Transform trans, bool isActive = true) => trans.gameObject.SetActive(isActive);

    public static Image GetImage(Transform trans) => trans.GetComponent<Image>();
}
