/*
 * Player unit: it registers as BattleManager.Player and adds picked-up props to the shared
 * BoxManager.Pyroxene count. When hit, it sheds pyroxene or, with none left, is carried off by the
 * attacking enemy.
 */
using System;
using UnityEngine;

public class PlayerController : UnitController
{
    [SerializeField] private ParticleSystem runPart;
    protected override void Awake()
    {
        base.Awake();
        Debug.LogWarning("玩家已创建");
        BattleManager.Player = this;
        _fsm = FsmSystem<UnitState>.CreatePlayerFsm(this);
        State = UnitState.Rest;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        BattleManager.Player = null;
    }
    public override bool PickUp(Prop item, bool effective = true)
    {
        if (effective)
        {
            BoxManager.Pyroxene++;
        }
        return true;
    }
    protected override bool ChangeDirCondition() => true;

    /// <summary>
    /// base.TickSecond is not called, so changeDir is not cleared here; ChangeDirCondition
    /// returning true lets Move turn the model anyway. Targets are enemies within collision
    /// distance 3.
    /// </summary>
    public override void TickSecond()
    {
        targets = BattleManager.Enemys.FindAll(item => item && Tool.CollisionDis(this, item) < 3)?.ConvertAll(item => item as UnitController);
    }

    public void SetRunPart(bool state)
    {
        var emission = runPart.emission;
        emission.enabled = state;
    }
    public override void Attack()
    {
    }
    public override void Hit(UnitController origin)
    {
        
        if (origin.weapon.repelRange != 0 && !attribute.HasFlag(UnitFlag.Heavy))
            GameRoot.CreateMover(transform, Pos + Mathf.Sign(Pos.x - origin.Pos.x) * Vector3.right, origin.weapon.repelRange, 1, null);
        
        if (BoxManager.Pyroxene > 0)
        {
            // Integer Random.Range excludes its maximum. Example: 30 pyroxene gives a cap of 5 and
            // a loss of 1 to 4; 12 gives a cap of 2 and a loss of exactly 1.
            var t = Mathf.Min(BoxManager.Pyroxene, UnityEngine.Random.Range(1, Mathf.Clamp(BoxManager.Pyroxene / 5, 0, 5)));
            BoxManager.Pyroxene -= t;
            Prop_Pyroxene.Creat(Pos + Vector3.up + Vector3.back, t, false, linkPar: this);
            AudioManager.PlayRes("Effect/SE_Throw_02", true, -1, 0.5f, 0f, default(Vector3));
        }
        else
        {
            State = UnitState.Surrender;
            // Casts the attacker to EnemyController; the player is parented under its propRoot and
            // both units surrender.
            transform.parent = ((EnemyController)origin).propRoot;
            transform.localEulerAngles = new Vector3(0, 90, -90);
            transform.localPosition = new Vector3(-0.4f, 0.4f, 0);
            origin.State = UnitState.Surrender;
        }
    }
}
