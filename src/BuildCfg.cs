/*
 * Base behaviour for every building. A building registers in BattleManager.Builds on Awake, plays
 * its creation mode in Start and then runs Init. Handle turns an order into either an immediate
 * Operate or a timed job that engineers found by FindWorker must finish. Operate plays the clear
 * mode, after which ClearComplete either closes the building or replaces it with its upgrade
 * prefab. Damage goes through Hit to OnDead, which leaves ruins, releases workers and destroys the
 * object. BuildCfg holds per-type settings and a table of all configs keyed by ID, loaded before
 * the first scene.
 */
using BaseLibrary;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
public class BuildBase : BaseMono
{
    #region 字段
    [SerializeField]
    BuildCfg cfg;
    /// <summary>
    /// 可操作
    /// </summary>
    public bool canOperate;
    /// <summary>
    /// 归属
    /// </summary>
    public int belong;

    [DisplayOnlyRun, SerializeField]
    float hp;
    /// <summary>
    /// 耐久程度
    /// </summary>
    [DisplayOnlyRun]
    public float hpMax;
    /// <summary>
    /// 建造工事
    /// </summary>
    [DisplayOnlyRun]
    public List<StudentController> worker;
    /// <summary>
    /// 建筑条件
    /// </summary>
    [DisplayOnlyRun]
    public int resMeet;
    [DisplayOnlyRun,SerializeField]
    float demolitionTime;
    /// <summary>
    /// 标记
    /// </summary>
    [DisplayOnlyRun]
    public GameObject mark;
    /// <summary>
    /// 在建造中
    /// </summary>
    [DisplayOnlyRun]
    public bool isHandle;

    /// <summary>
    /// Static hooks raised for every building at the end of Init and 0.1 seconds after
    /// ClearComplete.
    /// </summary>
    protected static System.Action<BuildBase> OnAnyInit;
    protected static System.Action<BuildBase> OnAnyClear;
    /// <summary>
    /// 标旗
    /// </summary>
    public static FlagBuild[] Flags = new FlagBuild[2];
    #endregion
    #region 属性
    [DisplayOnlyRun]
    public int show;
    /// <summary>
    /// Remaining work time on a pending job. When a set drops it below zero while workers are
    /// assigned, the job completes: workers are released first if hp is already full, then _Operate
    /// runs.
    /// </summary>
    public float DemolitionTime
    {
        get => demolitionTime;
        set
        {
            demolitionTime = value;
            if (demolitionTime < 0 && worker.Count > 0)
            {
                if (hp >= hpMax)
                {
                    EndWaitBuild();
                }
                _Operate();
            }
        }
    }
    /// <summary>
    /// 血量
    /// </summary>
    public float Hp
    {
        get => hp;
        set
        {
            hp = value;
            // Completion by repair happens only when hp is full, workers are assigned and the work
            // timer has already run out.
            if (hp >= hpMax && worker.Count > 0 && demolitionTime <= 0)
            {
                EndWaitBuild();
            }
        }
    }
    public BuildCfg Cfg => cfg;
    #endregion
    #region Unity
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(transform.position + height * 0.5f * Vector3.up, new Vector3(width, height, 1));
    }
    #endregion
    #region 方法
    protected virtual void Init()
    {
        // Init runs only after the creation mode has finished, so until then Awake and Start keep
        // canOperate false.
        canOperate = !Cfg.HasFlag(BuildFlag.UnableOperate);
        if (Cfg.HasFlag(BuildFlag.CreatLamp))
        {
            // Random.Range(0, 2) is 0 or 1, so the factor is -1 or +1. The lamp lands on a random
            // side, between width and width + 1 from the centre, at height -7.5.
            BattleManager.CreatBuilding(ResManager.LoadObjects<GameObject>("Prefab/Build/StreetLamp").RandomTake(), this.transform.position.x + (Random.Range(0, 2) * 2 - 1) * Random.Range(width, width + 1), -7.5f, BattleManager.Instance.backGroundRoot, false);
        }
        if (Cfg.HasFlag(BuildFlag.ClearFoundation))
        {
            foreach (BuildBase item in BattleManager.Builds)
            {
                // A negative collision distance means overlap; only level-0 walls and towers are
                // removed.
                if (item.CollisionDis(this) < 0 && (item is WallBuild || item is TowerBuild) && item.cfg.level == 0)
                {
                    Debug.Log(item.name + item.Pos + "因为清除地基被移除");
                    item.Dead();
                }
            }
        }
        OnAnyInit?.Invoke(this);
        // Without HaveIdle the animator stays off, so no idle plays; Operate turns it back on.
        if (GetComponent<Animator>() && !cfg.HasFlag(BuildFlag.HaveIdle))
        {
            GetComponent<Animator>().enabled = false;
        }
    }
    private void Awake()
    {
        // Registration happens in Awake, so a building is already listed while its creation
        // animation runs.
        BattleManager.Builds.Add(this);
        hp = cfg.HPmax;
        hpMax = cfg.HPmax;
        resMeet = cfg.resMeet;
        canOperate = false;
    }
    protected virtual void Start()
    {
        Hp = Cfg.HPmax;
        canOperate = false;
        if (!ArchivesData_SO.isLoad)
        {
            // Skipped when loading a save.
            Pos += cfg.shiftZ * Vector3.forward;
        }
        // With the Direction flag, a building to the right of BattleManager.Cfg.townVect is
        // mirrored on x.
        if (Cfg.HasFlag(BuildFlag.Direction) && Pos.x > BattleManager.Cfg.townVect)
        {
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
        }
        // A loaded building skips its creation mode and initialises at once.
        if (ArchivesData_SO.isLoad)
        {
            Init();
            return;
        }
        switch (cfg.creatMode)
        {
            //创建
            case BuildChangeMode.None:
                Init();
                break;
            case BuildChangeMode.Lift:
                {
                    var pos = transform.position;
                    // Places the building with its top at y 0.5, e.g. height 3 starts at -2.5. It
                    // then rises to 1.5 over 2 and calls Init.
                    pos.y = 1.5f - height - 1;
                    this.Pos = pos;
                    pos.y = 1.5f;
                    GameRoot.CreateMover(transform, pos, 2, callback: trans =>
                    {
                        AudioManager.Play("Upgradate");

                        Init();
                    });

                    break;
                }
            case BuildChangeMode.Anim:
                {
                    GetComponent<Animator>().Play("Create");
                    Debug.LogWarning(name + "创建的动时间" + GetComponent<Animator>().GetAnimStateLength("Create"));
                    // Init waits for the length of the Create state.
                    GameRoot.CreateTimer(() =>
                    {
                        AudioManager.Play("Upgradate");
                        Init();
                    }, GetComponent<Animator>().GetAnimStateLength("Create"), 1);
                    break;
                }
        }
    }
    protected virtual void OnDestroy()
    {
        if (BattleManager.Instance == null)
        {
            return;
        }
        //脱战
        BattleManager.Builds?.Remove(this);
        BattleManager.PendingBuilds?.Remove(this);
    }
    /// <summary>
    /// 建造
    /// </summary>
    public void Handle()
    {
        isHandle = true;
        // A config work time of zero or less skips waiting and operates at once.
        if (cfg.demolitionTime > 0)
        {
            WaitBuild();
        }
        else
        {
            _Operate();
        }
    }
    private void _Operate()
    {
        Operate();
        // Cleared only after Operate returns, so overrides still see isHandle true.
        isHandle = false;
    }
    /// <summary>
    /// 实际Hanlde逻辑
    /// </summary>
    protected virtual void Operate()
    {
        canOperate = false;
        //关闭idle 播放清除动画的时候会自动开启动画器
        if (GetComponent<Animator>())
        {
            GetComponent<Animator>().enabled = true;
        }
        //清除
        switch (Cfg.clearMode)
        {
            case BuildChangeMode.None:
                ClearComplete();
                break;
            case BuildChangeMode.Lift:
                // Sinks by height + 1 over 2, then completes the clear.
                GameRoot.CreateMover(transform, transform.position + (height + 1) * Vector3.down, 2, callback: (trans) =>
                {
                    ClearComplete();
                });
                break;
            case BuildChangeMode.Anim:
                GetComponent<Animator>().Play("Clear");
                Debug.LogWarning(name + "清除的动时间" + GetComponent<Animator>().GetAnimStateLength("Clear"));
                GameRoot.CreateTimer(ClearComplete, GetComponent<Animator>().GetAnimStateLength("Clear"), 1);
                break;
        }
        //关闭标识
        if (Cfg.HasFlag(BuildFlag.HideOperate))
        {
            if (mark)
            {
                Destroy(mark);
            }
            mark = null;
            Hide();
        }
    }
    /// <summary>
    /// 等待建造
    /// </summary>
    protected virtual void WaitBuild()
    {
        canOperate = false;
        if (cfg.marker)
        {
            // The marker sits at half height or at the base, always half a unit toward the camera.
            mark = Instantiate(cfg.marker, transform);
            if (cfg.markerInMiddle)
            {
                mark.transform.localPosition = new Vector3(0, height / 2, -0.5f);
            }
            else
            {
                mark.transform.localPosition = new Vector3(0, 0, -0.5f);
            }
        }

        // Set through the property; a positive time cannot complete the job here.
        DemolitionTime = cfg.demolitionTime;
        BattleManager.PendingBuilds.Add(this);
    }
    /// <summary>
    /// 结束对建造的等待
    /// </summary>
    protected virtual void EndWaitBuild()
    {
        // Null entries are skipped. The list is then cleared, so the building keeps no workers.
        foreach (var item in worker)
        {
            if (item != null)
            {
                item.workerBuild = null;
                item.anim.Play("Move");
            }
        }
        worker.Clear();
        BattleManager.PendingBuilds.Remove(this);
    }
    /// <summary>
    /// 寻找建筑工
    /// </summary>
    public void FindWorker()
    {
        // Outside safe time, a building outside the safe zone gets no worker.
        if (!BattleManager.IsSafetyTime && !BattleManager.IsSafetyZone(Pos))
        {
            return;
        }

        bool belongLeft = Tool.IsLeft(Pos.x);
        // Candidates are free engineers, nearest first. A same-side engineer is taken at any
        // distance; one from the other side only within 30. Each call adds at most one worker.
        var list = BattleManager.Students.FindAll(item => item.Worker == WorkType.Engineer && !item.workerBuild)
            .OrderBy(item => Tool.LogicDis(item, this));
        var worker = list.FirstOrDefault(unit => unit.belongLeft == belongLeft);
        if (worker)
        {
            this.worker.Add(worker);
            worker.workerBuild = this;
        }
        else
        {
            worker =  list.FirstOrDefault(unit => unit.belongLeft != belongLeft && Tool.LogicDis(unit, this) < 30);
            if (worker)
            {
                this.worker.Add(worker);
                worker.workerBuild = this;
            }
        }
    }
    /// <summary>
    /// 如果人员足够返回否
    /// </summary>
    public bool MeetWorker()
    {
        // Also drops destroyed workers from the list. With workerAllowed 2 and one living worker
        // it returns true, so another can be sought.
        return (worker = worker.FindAll(item => item != null)).Count < cfg.workerAllowed;
    }
    /// <summary>
    /// 清除完成(操作建筑)
    /// </summary>
    public virtual void ClearComplete()
    {
        // With CloseClear the building stays but can no longer be operated and loses its marker;
        // otherwise it is replaced.
        if (Cfg.HasFlag(BuildFlag.CloseClear))
        {
            canOperate = false;
            if (mark)
            {
                Destroy(mark);
            }
            mark = null;
        }
        else
        {
            UpgradateComplete();
        }

        //防止销毁
        GameRoot.CreateTimer(() => { OnAnyClear?.Invoke(this); }, 0.1f);
    }
    /// <summary>
    /// 升级
    /// </summary>
    public void UpgradateComplete()
    {
        Vector3 pos = transform.position;

        // The upgrade is created under the same parent at this x and z with y 1.5; then this
        // building is destroyed.
        BuildBase obj = Instantiate(Cfg.upgrade, transform.parent).GetComponent<BuildBase>();

        pos.y = 1.5f;
        obj.transform.position = pos;
        Dead();
    }
    /// <summary>
    /// 能否建造
    /// </summary>
    public virtual bool CanOperate()
    {
        if (!canOperate)
        {
            return false;
        }
        // Three gates in order: the operable flag, a global level of at least upgradeMeetLevel,
        // and the tree limit. Unless treesAllowed is negative, at most treesAllowed trees may
        // stand within 1.2; with treesAllowed 1, two nearby trees block it.
        if (BattleManager.Level < cfg.upgradeMeetLevel)
        {
            return false;
        }
        if (Cfg.treesAllowed >= 0)
        {
            var trees = BattleManager.Builds.FindAll(item => item is TreeBuild && item.CollisionDis(this) < 1.2f).Count;
            show = trees;
            if (trees > Cfg.treesAllowed)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// 提交建筑
    /// </summary>
    public virtual void Submit() { }
    /// <summary>
    /// 建筑伤害
    /// </summary>
    /// <param name="origin"></param>
    public override void Hit(UnitController origin)
    {
        // Damage is the attacker weapon's damage plus its building bonus, e.g. 5 + 10 removes 15
        // hp.
        Hp -= origin.weapon.damage + origin.weapon.buildDamage;

        if (Hp <= 0)
        {
            // Death uses the same clear mode as Operate: at once, after sinking, or after the
            // Clear animation.
            switch (Cfg.clearMode)
            {
                case BuildChangeMode.None:
                    OnDead();
                    break;
                case BuildChangeMode.Lift:
                    GameRoot.CreateMover(transform, transform.position + (height + 1) * Vector3.down, 2, callback: (trans) =>
                    {
                        OnDead();
                    });
                    break;
                case BuildChangeMode.Anim:
                    GetComponent<Animator>().Play("Clear");
                    GameRoot.CreateTimer(OnDead, GetComponent<Animator>().GetAnimStateLength("Clear"), 1);
                    break;
            }

        }
    }
    public virtual void OnDead()
    {
        Debug.Log(name + Pos + "因为伤害被摧毁");
        //创建建筑
        if (Cfg.ruins)
        {
            // Ruins appear at this x with y 0 under the build root.
            BattleManager.CreatBuilding(Cfg.ruins.gameObject, Pos.x, 0, BattleManager.Instance.buildRoot, false);
        }
        // Releases any assigned workers and leaves PendingBuilds before destruction.
        EndWaitBuild();
        //销毁
        Dead();
    }
    #endregion

    #region 静态方法

    public static BuildBase Find(System.Predicate<BuildBase> match)
    {
        return BattleManager.Builds.Find(match);
    }
    public static List<BuildBase> FindAll(System.Predicate<BuildBase> match)
    {
        return BattleManager.Builds.FindAll(match);
    }
    #endregion
}

public class BuildCfg : LoadScriptableObject
{
    /// <summary>
    /// HasFlag checks this list with a linear Contains.
    /// </summary>
    [SerializeField]
    List<BuildFlag> flags;
    public int level;
    public int HPmax;
    public int resMeet;
    public float shiftZ;
    public BuildChangeMode creatMode;
    public BuildChangeMode clearMode;
    public float demolitionTime;
    public GameObject marker;
    public bool markerInMiddle;
    public int workerAllowed;
    public GameObject upgrade;
    public int upgradeMeetLevel;
    /// <summary>
    /// 允许的树木数量,-1不限
    /// </summary>
    public int treesAllowed = -1;
    public BuildBase ruins;

    public bool HasFlag(BuildFlag flag)
    {
        return flags.Contains(flag);
    }
    #region 静态方法
    static Dictionary<int, BuildCfg> data;
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    public static void Init()
    {
        // Rebuilt before the first scene loads; two assets with the same ID make Dictionary.Add
        // throw.
        data = new Dictionary<int, BuildCfg>();
        foreach (BuildCfg item in ResManager.LoadObjects<BuildCfg>("GameData/Build"))
        {
            data.Add(item.ID, item);
        }
    }
    public static BuildBase Get(int id)
    {
        // Loads the prefab at "Prefab/" plus the config's resPath; an unknown id throws
        // KeyNotFoundException.
        return ResManager.LoadRes<BuildBase>("Prefab/" + data[id].resPath);
    }
    #endregion
}
