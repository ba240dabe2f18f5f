/*
 * Flat row-major colour grid: cell (x, y) is index y*Width + x, e.g. (2, 1) in a width-5 grid is
 * 7. Clear sets every cell to an opaque grey of the given value.
 */
using UnityEngine;

/// <summary>
/// 视野网格
/// </summary>
public class VisionGrid
{
    public int Width { get; }
    public int Height { get; }
    public Color[] Get { get; }

    public VisionGrid(int width, int height)
    {
        Width = width;
        Height = height;
        Get = new Color[width * height];
    }

    public Color this[Vector2Int pos]
    {
        get => Get[pos.y * Width + pos.x];
        set => Get[pos.y * Width + pos.x] = value;
    }

    public void Clear(float value)
    {
        for (int i = 0; i < Get.Length; i++)
            Get[i] = new Color(value, value, value, 1);
    }
}
