/*
 * Currency prop made from the prefab of prop id 0. Creat drops count separate pieces; Submit
 * spawns a disabled copy moving toward a point, so its Update never runs and no unit can pick it;
 * ToFree re-enables such a copy and sends it back down toward y 1.5.
 */
using UnityEngine;

/// <summary>
/// 青辉石(货币)
/// </summary>
public class Prop_Pyroxene : Prop
{
    public static void Creat(Vector3 pos, int count, bool scatter = false, bool dropped = true, UnitController linkPar = null, bool tribute = false)
    {
        for (int i = 0; i < count; i++)
            Creat(PropCfg.Get(0), pos, scatter, dropped, linkPar, tribute);
    }
    /// <summary>
    /// 提交中的青辉石,飞向建造框且不能被拾取
    /// </summary>
    public static GameObject Submit(Vector3 from, Vector3 to)
    {
        Prop item = Instantiate(PropCfg.Get(0), from, Quaternion.identity, BattleManager.Instance.propRoot);
        item.enabled = false;
        GameRoot.CreateMover(item.transform, to, 10);
        return item.gameObject;
    }
    /// <summary>
    /// 提交失败,落地变回普通青辉石
    /// </summary>
    public static void ToFree(GameObject item)
    {
        item.GetComponent<Prop>().enabled = true;
        Vector3 pos = item.transform.position;
        GameRoot.CreateMover(item.transform, new Vector3(pos.x, 1.5f, pos.z), 3);
    }
}
