/*
 * Records whether a pointer is held down on this object. The flag is set on pointer-down and
 * cleared on pointer-up or when the object is disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 按钮按住检测
/// </summary>
public class ButtonPressDetector : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public bool isButtonPressed;

    public void OnPointerDown(PointerEventData eventData) => isButtonPressed = true;

    public void OnPointerUp(PointerEventData eventData) => isButtonPressed = false;

    //关闭后收不到抬起
    private void OnDisable() => isButtonPressed = false;
}
