/*
 * Shared helpers. Distances are measured on x only: LogicDis takes the gap between two x values
 * from floats, vectors or BaseMono positions, and CollisionDis subtracts half-widths to get the
 * gap between edges. The random helpers pick list items uniformly or by weight, and the render
 * helpers work on colours, skinned meshes, clip lengths and batched material properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 通用工具
/// </summary>
public static class Tool
{
    public static MaterialPropertyBlock mpb;

    #region 距离
    /// <summary>
    /// 地图横向距离
    /// </summary>
    public static float LogicDis(float a, float b) => Mathf.Abs(a - b);
    public static float LogicDis(float a, Vector3 b) => LogicDis(a, b.x);
    public static float LogicDis(float a, BaseMono b) => LogicDis(a, b.Pos.x);
    public static float LogicDis(Vector3 a, float b) => LogicDis(a.x, b);
    public static float LogicDis(Vector3 a, Vector3 b) => LogicDis(a.x, b.x);
    public static float LogicDis(Vector3 a, BaseMono b) => LogicDis(a.x, b.Pos.x);
    public static float LogicDis(BaseMono a, float b) => LogicDis(a.Pos.x, b);
    public static float LogicDis(BaseMono a, Vector3 b) => LogicDis(a.Pos.x, b.x);
    public static float LogicDis(BaseMono a, BaseMono b) => LogicDis(a.Pos.x, b.Pos.x);
    /// <summary>
    /// 边缘距离(减去半宽)
    /// </summary>
    public static float CollisionDis(this BaseMono a, BaseMono b) => LogicDis(a, b) - (a.width + b.width) / 2;
    public static float CollisionDis(Vector3 a, BaseMono b) => LogicDis(a, b) - b.width / 2;
    public static float CollisionDis(BaseMono a, Vector3 b) => CollisionDis(b, a);
    /// <summary>
    /// Left means strictly below BattleManager.TownVector; a value equal to it counts as right.
    /// </summary>
    public static bool IsLeft(float x) => x < BattleManager.TownVector;
    public static bool In(this float value, float min, float max) => value >= min && value <= max;
    public static bool In(this int value, int min, int max) => value >= min && value <= max;
    /// <summary>
    /// Only x is compared; y and z of all three vectors are ignored.
    /// </summary>
    public static bool In2D(Vector3 value, Vector3 a, Vector3 b) => value.x.In(Mathf.Min(a.x, b.x), Mathf.Max(a.x, b.x));
    #endregion

    #region 随机
    public static float Sum(List<float> list) => list.Sum();
    /// <summary>
    /// 百分比概率
    /// </summary>
    public static bool Random(float percent) => UnityEngine.Random.Range(0, 100f) < percent;
    public static T RandomTake<T>(this List<T> list, bool safe = false)
    {
        return safe && list.Count == 0 ? default : list[UnityEngine.Random.Range(0, list.Count)];
    }
    /// <summary>
    /// 按权重随机
    /// </summary>
    public static T RandomTake<T>(List<T> list, List<float> weights, float total, out int index, bool safe = false)
    {
        // Subtracts each positive weight from a random value in 0..total until it drops to zero or
        // less; weights 1 and 3 with total 4 and value 2.5 give 1.5, then -1.5, so index 1.
        float value = UnityEngine.Random.Range(0, total);
        for (index = 0; index < list.Count; index++)
        {
            if (weights[index] > 0 && (value -= weights[index]) <= 0)
                return list[index];
        }
        // If the weights never use up the value, the last item is returned even with zero weight;
        // with safe set, an empty list gives default.
        index = list.Count - 1;
        return safe && index < 0 ? default : list[index];
    }
    public static T RandomTake<T>(List<KVP<T, float>> list, float total, out int index)
    {
        return RandomTake(list, list.ConvertAll(item => item.value), total, out index).key;
    }
    #endregion

    #region 渲染
    public static float ColorLight(Color color) => (color.r + color.g + color.b) / 3;
    /// <summary>
    /// Raises each channel to at least min and keeps alpha, e.g. (0.1, 0.5, 0.9) with min 0.3 gives
    /// (0.3, 0.5, 0.9).
    /// </summary>
    public static Color ColorMax(Color color, float min) => new Color(Mathf.Max(color.r, min), Mathf.Max(color.g, min), Mathf.Max(color.b, min), color.a);
    public static List<Renderer> GetRendererGroup(Transform root) => new List<Renderer>(root.GetComponentsInChildren<Renderer>());
    /// <summary>
    /// 换装:目标使用部件的网格与材质
    /// </summary>
    public static void AdditionPart(SkinnedMeshRenderer target, SkinnedMeshRenderer part)
    {
        target.sharedMesh = part.sharedMesh;
        target.sharedMaterials = part.sharedMaterials;
    }
    public static float GetAnimStateLength(this Animator anim, string name)
    {
        return anim.runtimeAnimatorController.animationClips.FirstOrDefault(clip => clip.name == name)?.length ?? 0;
    }
    public static MatSetter StartSetMat(List<Renderer> renderers) => new MatSetter(renderers);
    /// <summary>
    /// 通过mpb批量设置材质属性
    /// </summary>
    public class MatSetter
    {
        private List<Renderer> renderers;
        /// <summary>
        /// Each Set call appends to this chain, so sets run in call order and nothing reaches a
        /// renderer until End.
        /// </summary>
        private Action<MaterialPropertyBlock> set;

        public MatSetter(List<Renderer> renderers) => this.renderers = renderers;

        public MatSetter Set(string[] names, Sprite[] values)
        {
            set += block => { for (int i = 0; i < names.Length; i++) block.SetTexture(names[i], values[i].texture); };
            return this;
        }
        public MatSetter Set(string[] names, float[] values)
        {
            set += block => { for (int i = 0; i < names.Length; i++) block.SetFloat(names[i], values[i]); };
            return this;
        }
        public void End()
        {
            foreach (var item in renderers)
            {
                item.GetPropertyBlock(mpb);
                set?.Invoke(mpb);
                item.SetPropertyBlock(mpb);
            }
        }
    }
    #endregion
}
