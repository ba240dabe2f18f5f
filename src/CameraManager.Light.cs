/*
 * Builds a fog-of-war texture from a grid of coloured cells covering the camera view. InitFow
 * sizes the grid from the screen aspect and binds a matching texture to the Fow material. Each
 * frame, CalculateVision resets all cells to the shadow colour, darkens forest spans, adds each
 * light, and uploads the cells.
 */
using System.Collections.Generic;
using UnityEngine;
public partial class CameraManager : Singleton<CameraManager>
{
    private static VisionGrid _VisionGrid => Instance.visionGrid;
    public Transform fowMask;
    public Material Fow;
    VisionGrid visionGrid;
    public float leftVector;
    private void InitFow()
    {
        Debug.LogWarning("宽高比" + resolution + "宽" + Screen.width + "高" + Screen.height);
        skyTrans.localScale = new Vector3(resolution + 0.6f, 1, 1);
        fowMask.localScale = new Vector3(resolution + 0.02f, 1, 1.02f);
        fowMask.gameObject.SetActive(true);
        // With gridSize 0.2, a 16:9 screen and orthographic size 5, the grid is ceil(1.778 * 10 /
        // 0.2) = 89 by ceil(10 / 0.2) = 50 cells.
        visionGrid = new VisionGrid(Mathf.CeilToInt(resolution * camera.orthographicSize * 2 / gridSize), Mathf.CeilToInt(camera.orthographicSize * 2 / gridSize));
        texture = ResManager.LoadTexture2D("test", false);
        texture = ScaleTexture(texture, visionGrid.Width, visionGrid.Height);
        Fow.SetTexture("_MainTex", texture);
    }
    public static bool SetLightArea(Vector2Int pos, float range, Color color)
    {
        var ch = false;
        foreach (var item in Instance.Inside(pos, range))
        {
            var a = Tool.ColorLight(_VisionGrid[item]);
            // Each cell moves toward the grey level LightColor - min(a, ShadowColor) + a, scaled
            // by color and by a falloff from 1 at the centre to 0 at range; with a white light the
            // centre reaches that level and a cell at half range goes half way.
            var on = (BattleManager.LightColor - Mathf.Min(a, BattleManager.ShadowColor) + a) * Color.white - _VisionGrid[item];
            _VisionGrid[item] += on * color * Mathf.Clamp01(1 - Vector2.Distance(pos, item) / range);
            ch = true;
        }
        return ch;
    }
    public static bool SetLightArea(Vector2Int pos, float width, float height, Color color)
    {
        var ch = false;
        // The span is re-centred so it runs from row 0 up to about the original y + height: the
        // forest call at y = 4.5 gives row 22, height 34.5, centre row 17 and rows 0 to 33.
        height += pos.y;
        pos.y = Mathf.RoundToInt(height / 2);
        foreach (var item in Instance.Inside(pos, width, height))
        {
            var dis = Mathf.Min(Mathf.Abs(pos.x - width / 2 - item.x), Mathf.Abs(pos.x + width / 2 - item.x), Mathf.Abs(pos.y + height / 2 - item.y));
            // Alpha falls from 1 at the nearest left, right or top edge to 0 at shadowRange cells
            // inside, scaling the cell before Tool.ColorMax combines it with min(ShadowColor,
            // 0.1).
            var alpha = 1 - Mathf.Clamp01(dis / Instance.shadowRange);
            _VisionGrid[item] = Tool.ColorMax(_VisionGrid[item] * color * alpha, Mathf.Min(BattleManager.ShadowColor, 0.1f));
            ch = true;
        }
        return ch;
    }
    public float shadowRange = 2f;
    void CalculateVision()
    {
        if (!fowMask.gameObject.activeSelf)
            return;
        visionGrid.Clear(BattleManager.ShadowColor);
        // leftVector is the world x of the grid's left edge; Width / 2 is integer division, so an
        // 89-cell grid starts 44 * 0.2 = 8.8 units left of the camera.
        leftVector = camera.transform.position.x - _VisionGrid.Width / 2 * gridSize;
        foreach (var item in AfforestManager.Instance.forest)
        {
            SetLightArea(WS2GS((item.x + item.y) * 0.5f, 4.5f), (item.y - item.x) / gridSize, 12.5f, Color.white);
        }
        for (int i = 0; i < BattleManager.Lights.Count; i++)
        {
            var item = BattleManager.Lights[i];
            if (item)
                SetLightArea(WS2GS(item.transform.position.x, item.transform.position.y), item.range * (1 + gridSize * AlterBuild.Level) / gridSize, item.color);
            else
            {
                BattleManager.Lights.RemoveAt(i);
                i--;
            }
        }
        if (fowMask == null)
            return;
        texture.SetPixels(visionGrid.Get);
        texture.Apply();
    }
    Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        var result = new Texture2D(targetWidth, targetHeight, source.format, false);
        result.Apply();
        return result;
    }
    List<Vector2Int> Inside(Vector2 pos, float range)
    {
        var result = new List<Vector2Int>();
        for (int i = Mathf.RoundToInt(Mathf.Max(pos.x - range, 0)); i < Mathf.RoundToInt(Mathf.Min(pos.x + range, visionGrid.Width)); i++)
        {
            for (int j = Mathf.RoundToInt(Mathf.Max(pos.y - range, 0)); j < Mathf.RoundToInt(Mathf.Min(pos.y + range, visionGrid.Height)); j++)
            {
                var item = new Vector2Int(i, j);
                if (Vector2.Distance(item, pos) < range)
                {
                    result.Add(item);
                }
            }
        }
        return result;
    }
    List<Vector2Int> Inside(Vector2 pos, float width, float height)
    {
        var result = new List<Vector2Int>();
        for (int i = Mathf.RoundToInt(Mathf.Max(pos.x - width / 2, 0)); i < Mathf.RoundToInt(Mathf.Min(pos.x + width / 2, visionGrid.Width)); i++)
        {
            for (int j = Mathf.RoundToInt(pos.y - height / 2); j < Mathf.RoundToInt(Mathf.Min(pos.y + height / 2, visionGrid.Height)); j++)
            {
                var item = new Vector2Int(i, j);
                result.Add(item);
            }
        }
        return result;
    }
    const float gridSize = 0.2f; 
    public static Vector2Int WS2GS(float x, float y)
    {
        return new Vector2Int(Mathf.FloorToInt((x - Instance.leftVector) / gridSize), Mathf.FloorToInt(y / gridSize));
    }
    Vector3 GS2WS(float x, float y)
    {
        return new Vector3((x + Instance.leftVector) * gridSize, y * gridSize);
    }
    [SerializeField]
    Texture2D texture;
}
