/*
 * Per-job behaviour settings for students, such as wander range, escape scale and what they may
 * pick up or attack. All job assets are loaded before the first scene and looked up by their
 * WorkType.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "WD_", menuName = "数据/岗位")]
public class WorkerCfg : ScriptableObject
{
    #region 字段
    [SerializeField]
    [CustomLabel("类型")]
    private WorkType type;
    [CustomLabel("散步范围")]
    public float walkRange;
    [CustomLabel("逃跑系数")]
    public float escapeScale;
    [CustomLabel("捡起青辉石")]
    public bool allowPyroxene;
    [CustomLabel("捡起道具")]
    public bool allowProp;
    [CustomLabel("捡起装备")]
    public bool allowEquip;
    [CustomLabel("惧怕哨站")]
    public bool fearBarrack;
    [CustomLabel("能够攻击哨站")]
    public bool canAttackBarrack;
    [CustomLabel("忽视猎物")]
    public bool ignorPrey;
    [CustomLabel("跟随旗帜")]
    public bool followFlag;
    #endregion

    #region 静态方法
    static List<WorkerCfg> data;
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    public static void Init()
    {
        //预加载
        data = ResManager.LoadObjects<WorkerCfg>("GameData/Worker").OrderBy(item => item.type).ToList();
    }
    public static WorkerCfg Get(WorkType type)
    {
        return data[(int)type];
    }
    #endregion
}
