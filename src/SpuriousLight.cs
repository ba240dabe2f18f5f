/*
 * Light with range and colour that adds itself to BattleManager.Lights at Start.
 */
using UnityEngine;

/// <summary>
/// 伪光源(战争迷雾照明)
/// </summary>
public class SpuriousLight : MonoBehaviour
{
    public float range;
    public Color color;

    private void Start()
    {
        BattleManager.Lights.Add(this);
    }
}
