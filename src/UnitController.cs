/*
 * Abstract base for every unit. Awake registers the unit in BattleManager.Units and sets up its
 * animator, audio and speed. TickFrame drives the FSM and counts down the attack timer, and
 * TickSecond allows one more turn. Move steps along x inside the map, turns the model and stops at
 * enemy obstacle builds, which it records in blocked.
 */
using System.Collections.Generic;
using BaseLibrary;
using UnityEngine;

public abstract class UnitController : BaseMono
{
    abstract protected bool ChangeDirCondition();
    public int belong;
    [DisplayOnlyRun, SerializeField] private float speed;
    private float attackCool;
    public UnitCfg attribute;
    [HideInInspector] public Animator anim;
    [HideInInspector] public AudioSource aud;
    [SerializeField] private UnitState state;
    //以通用的方式获取
    protected FsmSystem<UnitState> _fsm;
    [DisplayOnlyRun] public BuildBase blocked;
    [DisplayOnlyRun] public BuildBase targetBuild;
    [DisplayOnlyRun] public List<UnitController> targets = new List<UnitController>();
    public Transform focalPoint;
    public Transform firePoint;
    public int wealth;
    [DisplayOnlyRun] public WeaponCfg weapon;
    [DisplayOnlyRun] public int hp;
    [DisplayOnlyRun] public int hpMax;
    private bool changeDir;


    abstract public bool PickUp(Prop item, bool effective = true);
    abstract public void Attack();

    public float Speed
    {
        get => speed;
        set => speed = value;
    }

    public float AttackCool
    {
        get => attackCool;
        set => attackCool = value;
    }
    public UnitState State
    {
        get => state;
        set
        {
            state = value;
            // Every assignment, even of the current state, goes to the FSM, so _fsm must exist
            // before the first set.
            _fsm.Trans(value, false);
        }
    }

    protected virtual void Awake()
    {
        BattleManager.Units.Add(this);
        anim = GetComponent<Animator>();
        aud = gameObject.AddComponent<AudioSource>();
        aud.maxDistance = 20;
        aud.rolloffMode = AudioRolloffMode.Linear;
        Speed = attribute.speed;
        name += BattleManager.UnitID;
    }
    protected virtual void OnDestroy() => BattleManager.Units.Remove(this);


    public virtual void TickFrame()
    {
        _fsm.Update();
        // AttackCool keeps falling below zero; nothing here clamps it.
        AttackCool -= Time.deltaTime;
    }
    /// <summary>
    /// Clearing changeDir once a second limits Move to one turn per second unless
    /// ChangeDirCondition is true.
    /// </summary>
    public virtual void TickSecond() => changeDir = false;
    public bool Move(BaseMono target ,float scale = 1) => Move(Mathf.Sign(target.Pos.x - Pos.x) * scale * speed * Time.deltaTime);
    public bool Move(bool left, float scale = 1) => Move((left ? -1 : 1) * scale * speed * Time.deltaTime);
    public bool Move(float target, float scale = 1) => Move(Mathf.Sign(target - Pos.x) * scale * speed * Time.deltaTime);
    private bool Move(float value)
    {
        float point = Mathf.Clamp(Pos.x + value, 0, BattleManager.Cfg.mapSize);
        if (!changeDir || ChangeDirCondition())
        {
            // Child 0 faces 135 when moving right and 225 otherwise, which includes a zero step.
            float orientation = value > 0 ? 135 : 225;
            if (Mathf.Abs(transform.GetChild(0).localEulerAngles.y - orientation) > 1)
            {
                transform.GetChild(0).localEulerAngles = new Vector3(0, orientation, 0);
                changeDir = true;
            }
        }
        if(attribute.HasFlag(UnitFlag.IgnorObstacle))
        {
            Pos = new Vector3(point, Pos.y, Pos.z);
            // Units with IgnorObstacle move and return false.
            return false;
        }
        // A blocker is a live obstacle build whose belong is neither 0 nor this unit's, within 0.1
        // and ahead in the direction of travel. Example: a +0.05 step with such a wall just ahead
        // gives a positive product, so the unit stays put.
        var attack = BattleManager.Builds.Find(item => item.Hp > 0 && item.Cfg.HasFlag(BuildFlag.Obstacle) && item.belong != 0 && item.belong != belong && Tool.CollisionDis(item, this) < .1f && value * (item.Pos.x - Pos.x) > 0);
        blocked = attack;
        if (!attack)
            Pos = new Vector3(point, Pos.y, Pos.z);
        // True means the step was taken.
        return !attack;
    }
}
