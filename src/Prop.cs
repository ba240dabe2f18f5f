/*
 * Pickup lying on the field. While enabled it is listed in BattleManager.Props; each frame it
 * scans BattleManager.Units and goes to the first unit that is near, allowed and accepted by
 * PickUp, then flags itself, raises PickEvent and destroys its object. The Creat overloads spawn
 * one under the prop root from a prefab, an id or a path.
 */
using System;
using UnityEngine;

/// <summary>
/// 道具,单位经过时拾取
/// </summary>
public class Prop : MonoBehaviour
{
    public PropCfg cfg;
    /// <summary>
    /// 丢出者,不能捡回
    /// </summary>
    [HideInInspector] public UnitController owner;
    /// <summary>
    /// 贡品,只有流浪者和税官能捡
    /// </summary>
    [HideInInspector] public bool tribute;
    [HideInInspector] public bool alreadyPicked;
    public event Action<Prop> PickEvent;

    //禁用的道具(被携带/提交中)不在场上
    private void OnEnable() => BattleManager.Props.Add(this);
    private void OnDisable() => BattleManager.Props.Remove(this);
    private void Update()
    {
        foreach (var unit in BattleManager.Units)
        {
            // Cheap checks come first, so PickUp is only asked of an active, living unit that did
            // not throw the prop and whose edge is within 0.5; the player only picks up
            // Prop_Pyroxene.
            if (unit != owner && unit.gameObject.activeSelf && unit.State != UnitState.Dead && !unit.attribute.HasFlag(UnitFlag.UnablePick)
                && Tool.CollisionDis(unit, transform.position) < 0.5f && (this is Prop_Pyroxene || unit is not PlayerController) && unit.PickUp(this))
            {
                alreadyPicked = true;
                PickEvent?.Invoke(this);
                Destroy(gameObject);
                // Stops the scan so a prop already destroyed this frame is never handed to a
                // second unit.
                return;
            }
        }
    }

    #region 静态方法
    /// <param name="scatter">随机散开</param>
    /// <param name="dropped">落到地面</param>
    /// <param name="linkPar">丢出者</param>
    public static GameObject Creat(Prop prop, Vector3 pos, bool scatter = false, bool dropped = true, UnitController linkPar = null, bool tribute = false)
    {
        if (scatter)
            pos.x += UnityEngine.Random.Range(-1f, 1f);
        Prop item = Instantiate(prop, pos, Quaternion.identity, BattleManager.Instance.propRoot);
        item.owner = linkPar;
        item.tribute = tribute;
        if (dropped)
            GameRoot.CreateMover(item.transform, new Vector3(pos.x, 1.5f, pos.z), 3);
        return item.gameObject;
    }
    public static GameObject Creat(int id, Vector3 pos, bool scatter = false, bool dropped = true, UnitController linkPar = null, bool tribute = false)
    {
        return Creat(PropCfg.Get(id), pos, scatter, dropped, linkPar, tribute);
    }
    public static GameObject Creat(string path, Vector3 pos)
    {
        return Creat(ResManager.LoadRes<Prop>("Prefab/" + path), pos);
    }
    #endregion
}
