using UnityEngine;

/// <summary>
/// 主界面选项
/// </summary>
public class FrontOption : MonoBehaviour
{
}
