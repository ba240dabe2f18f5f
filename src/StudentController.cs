/*
 * Student unit whose behaviour depends on its work type. Setting Worker runs SetWorker, which
 * loads the WorkerCfg, sets visuals and state and may promote or demote other students. PickUp
 * decides what a prop means for the current role: equipment for an empty slot, a plain prop as
 * wealth or recruitment, or a job prop that gives a role and a weapon. TickFrame and TickSecond
 * hand carried wealth on and gather targets. Hit spends wealth first, then hp, and once both are
 * gone strips the role back to Wander.
 */
using System;
using System.Collections.Generic;
using BaseLibrary;
using UnityEngine;

public class StudentController : UnitController
{
    [DisplayOnlyRun] public bool belongLeft;
    [SerializeField, CustomLabel("岗位"), DisplayOnlyRun] private WorkType worker = WorkType.Wander;


    //装备类，与武器属性的区别在于可以着装多个，但是魂珀等收集种类只能一个
    public Dictionary<string,int> skinState = new Dictionary<string, int>();
    [SerializeField] private List<KVP<string, SkinnedMeshRenderer>> addSkin = new List<KVP<string, SkinnedMeshRenderer>>();
    [DisplayOnlyRun] public WorkerCfg workerCfg;
    [SerializeField] private Transform TieRoot;
    [SerializeField] private Prop defaultProp;
    [DisplayOnlyRun] public BuildBase workerBuild;
    [DisplayOnlyRun] public float buildSpeed;
    [DisplayOnlyRun] public bool reachTowner;
    [HideInInspector] public Vector3 targetPos;
    /// <summary>
    /// Countdown before carried wealth is handed over; it resets to 1.5 s, or 3 s for a Taxer.
    /// </summary>
    private float waitLordTime = 1.5f;

    public WorkType Worker
    {
        get => worker;
        set
        {
            worker = value;
            SetWorker();
        }
    }
    protected override void Awake()
    {
        base.Awake();
        BattleManager.Students.Add(this);
        _fsm = FsmSystem<UnitState>.CreateStudentFsm(this);
        // Worker is set after _fsm is created because SetWorker assigns State.
        Worker = WorkType.Wander;
        State = UnitState.Work;
        hp = attribute.hp;
        buildSpeed = ((StudentCfg)attribute).buildSpeed;
        // Each addSkin key starts at 0, meaning empty; later skinState reads by addPoint need the
        // key to be one of these.
        foreach (var sk in addSkin)
            skinState[sk.key] = 0;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        BattleManager.Students.Remove(this);
    }
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawLine(Pos, targetPos);
        Gizmos.DrawLine(targetPos, targetPos + Vector3.up * 3);
    }
    protected override bool ChangeDirCondition() => false;
    /// <summary>
    /// Falls back to 6 when there is no weapon, the same default that TickSecond uses.
    /// </summary>
    public float LockRange
    {
        get
        {
            if (!weapon)
                return 6;
            return weapon.lockRange;
        }
    }
    public void AddEquip(Prop prop)
    {
        // Copies the prop's renderer into the addSkin slot named by cfg.addPoint and stores the
        // prop ID there; that marks the slot as taken for equip checks and gives the ID used for
        // weapon drops in Hit.
        Tool.AdditionPart(addSkin.Find(skin => skin.key == prop.cfg.addPoint).value,
        prop.GetComponentInChildren<SkinnedMeshRenderer>());
        skinState[prop.cfg.addPoint] = prop.cfg.ID;
    }
    /// <summary>
    /// With effective false this only reports whether the prop would be accepted; with true it also
    /// applies it.
    /// </summary>
    public override bool PickUp(Prop prop, bool effective = true)
    {
        // Tribute props are refused by every role except Wander and Taxer.
        if (prop.tribute && worker != WorkType.Wander && worker != WorkType.Taxer)
            return false;
        if (prop.cfg.equip)
        {
            // Equipment needs a role that allows it and an empty slot; a full slot refuses the
            // prop.
            if (workerCfg.allowEquip && skinState[prop.cfg.addPoint] == 0)
            {
                if (effective)
                {
                    AddEquip(prop);
                    hpMax += prop.cfg.hp;
                    hp += prop.cfg.hp;
                    Speed += prop.cfg.speed;
                }
            }
            else return false;
        }
        else if (prop.cfg.workType == WorkType.None)
        {
            if (effective)
            {
                wealth++;
                // A Wander who picks up a plain prop is recruited instead: the added wealth is
                // undone and the worker becomes None.
                if (worker == WorkType.Wander)
                {
                    wealth--;
                    if (defaultProp)
                    {
                        Worker = WorkType.None;
                        // Recurses with the default prop, which is now handled as a pickup by a
                        // None worker.
                        return PickUp(defaultProp);
                    }
                    else
                    {
                        Worker = WorkType.None;
                        State = UnitState.Work;
                    }
                }
            }
        }
        else if (Worker == WorkType.None)
        {
            if (effective)
            {
                // Side balancing runs only when no archive is loading. Example: with 3 students of
                // this job on the left and 1 on the right, the new one goes right; a tie is a 50
                // in 100 roll.
                if (!ArchivesData_SO.isLoad)
                {
                    var list = BattleManager.Students.FindAll(stu => stu.worker == prop.cfg.workType);
                    var left = list.FindAll(stu => stu.belongLeft).Count;
                    var right = list.Count - left;
                    if (left > right)
                        belongLeft = false;
                    else if (left < right)
                        belongLeft = true;
                    else
                        belongLeft = UnityEngine.Random.Range(0, 100) < 50;
                }
                Worker = prop.cfg.workType;
                AddEquip(prop);
                // Each student gets its own instance of the weapon config, or none.
                weapon = prop.cfg.weapon ? Instantiate(prop.cfg.weapon) : null;
                anim.Play("Move");
                // hp and hpMax are replaced by the job's value, not added to.
                hpMax = hp = prop.cfg.hp;
                name += " " + Worker.ToString();
                AlterBuild.Blessing(this);
            }
        }
        else return false;
        if(!ArchivesData_SO.isLoad)
            AudioManager.Play("UI_Gacha_SR", -1, 1f, 1f, Pos);
        return true;
    }
    /// <summary>
    /// Runs on every Worker assignment, including a repeat of the same role.
    /// </summary>
    private void SetWorker()
    {
        workerCfg = WorkerCfg.Get(Worker);
        switch (Worker)
        {
            case WorkType.None:
                TieRoot.gameObject.SetActive(true);
                if (!ArchivesData_SO.isLoad)
                    AudioManager.PlayRes("Effect/UI_Gacha_SR", aud, true, 1f, false, 1f);
                State = UnitState.Work;
                break;
            //白泽员工
            case WorkType.Wander:
                TieRoot.gameObject.SetActive(false);
                // Becoming Wander clears the weapon mesh, its slot record and the weapon config.
                addSkin.Find(skin => skin.key == "Weapon").value.sharedMesh = null;
                skinState["Weapon"] = 0;
                weapon = null;
                State = UnitState.Work;
                break;
            //设置学生为战士时，进行领导能力加成，将学生的远程攻击者转为近战
            case WorkType.Warrior:
                int n = 0;//记录本阵营下的士官职位数量
                State = (UnitState.Rest);
                State = (UnitState.Move);
                // Up to four Hunters on this student's side become Entourage, and each of them
                // runs SetWorker in turn.
                foreach (var student in BattleManager.Students)
                    if (student.worker == WorkType.Hunter && student.belongLeft == belongLeft)
                    {
                        n++;
                        student.Worker = (WorkType.Entourage);
                        if (n >= 4) break;
                    }
                break;
            //近卫员工
            case WorkType.Entourage:
                name += " " + Worker.ToString();
                workerCfg = WorkerCfg.Get(Worker);
                State = UnitState.Rest;
                State = UnitState.Move;
                break;
            //贡税员
            case WorkType.Taxer:
                if (!ArchivesData_SO.isLoad)
                    AudioManager.PlayRes("Effect/UI_Timeline_ExsCutin", aud, true, 1f, false, 1f);
                State = UnitState.Work;
                BattleManager.Taxer = this;
                break;
            //未知工种
            default:
                if (!ArchivesData_SO.isLoad)
                    AudioManager.PlayRes("Effect/UI_Timeline_ExsCutin", aud, true, 1f, false, 1f);
                // Other roles start in Work during safety time and in Rest otherwise.
                State = BattleManager.IsSafetyTime ? UnitState.Work : UnitState.Rest;
                break;
        }
        // Any role other than Wander sets belong to 1.
        if (Worker != WorkType.Wander)
            belong = 1;
    }
    public override void TickFrame()
    {
        base.TickFrame();
        // Wealth is handed over within collision distance 1 of the player, or of the taxer when
        // this student is not the taxer. Warriors and Entourage do not hand over while their
        // side's flag is in battle. Example: standing by the player for 1.5 s spawns all wealth as
        // one pyroxene drop; stepping away restarts the wait.
        if (wealth > 0 && (Tool.CollisionDis(BattleManager.Player, this) < 1  || BattleManager.Taxer && worker != WorkType.Taxer && Tool.CollisionDis(BattleManager.Taxer, this) < 1 ) && !((worker == WorkType.Warrior || worker == WorkType.Entourage) && BuildBase.Flags[belongLeft ? 0 : 1].Battle))
        {
            waitLordTime -= Time.deltaTime;
            if (waitLordTime <= 0)
            {
                waitLordTime = worker == WorkType.Taxer ? 3 : 1.5f;
                Prop_Pyroxene.Creat(Pos + Vector3.up, wealth, true, true, this, true);
                wealth = 0;
            }
        }
        else waitLordTime = worker == WorkType.Taxer ? 3 : 1.5f;
    }
    public override void TickSecond()
    {
        base.TickSecond();
        float range = 6;//攻击防御范围
        if (weapon)
            range = weapon.lockRange;
        // Prey enemies are skipped only when the worker config sets ignorPrey.
        targets = BattleManager.Enemys.FindAll(item => Tool.CollisionDis(this, item) < range && (((EnemyCfg)item.attribute).enemyType != EnemyType.Prey || !workerCfg.ignorPrey)).ConvertAll(item => item as UnitController);
        // reachTowner is set here but never cleared in this class.
        if (BattleManager.IsSafetyZone(Pos))
            reachTowner = true;
        if (reachTowner && State == UnitState.Work && workerCfg.canAttackBarrack)
            targetBuild = BattleManager.Builds.Find(item => item is BarrackBuild && Tool.CollisionDis(this, item) < range);


        //额外为其他学生收取税的工作
        if (wealth > 0)
            if (BattleManager.Students.Find(stu => Tool.LogicDis(this, stu) < 1 && stu.worker == WorkType.Wander))
            {
                Prop_Pyroxene.Creat(Pos + Vector3.up, 1, true, linkPar: this);
                wealth--;
            }
    }
    public override void Attack()
    {
        BulletView.CreateBullet(this,weapon,firePoint);
    }

    public override void Hit(UnitController origin)
    {
        string str = "";
        if(origin.weapon && origin.weapon.repelRange != 0 && !attribute.HasFlag(UnitFlag.Heavy)) GameRoot.CreateMover(transform, Pos + Mathf.Sign(Pos.x - origin.Pos.x) * Vector3.right, origin.weapon.repelRange, 0.2f, null);

        //拥有税金时
        if (wealth > 0)
        {
            // Wealth takes the whole hit: one unit drops as pyroxene and hp is untouched.
            wealth--;
            Prop_Pyroxene.Creat(Pos + Vector3.up + Vector3.back, 1, false, linkPar: this);
            str = "Effect/SE_Throw_02";
        }
        //无税金时
        else
        {
            // Damage is 1 when there is no weapon, and hp stops at 0; the role is lost only on a
            // later hit, once hp is already 0.
            if (hp > 0)
            {
                int damage = 1;
                if (origin.weapon)
                    damage = origin.weapon.damage;
                if (hp >= damage)
                    hp -= damage;
                else
                    hp = 0;
            }
            else if (origin.attribute.HasFlag(UnitFlag.CausingDeath) && UnityEngine.Random.Range(0, 100) < 50)
                State = UnitState.Dead;
            else
                switch (Worker)
                {
                    case WorkType.None:
                        Worker = WorkType.Wander;
                        State = UnitState.Surrender;
                        // A None worker goes back to Wander, surrenders and drops one pyroxene.
                        Prop_Pyroxene.Creat(Pos + Vector3.up + Vector3.back, 1, false, true, null, true);
                        break;
                    case WorkType.Wander:
                        State = UnitState.Surrender;
                        break;
                    case WorkType.Hunter:
                    case WorkType.Engineer:
                    case WorkType.Trader:
                        if (!defaultProp)
                            Prop.Creat(skinState["Weapon"], Pos + Vector3.left * Mathf.Sign(UnityEngine.Random.Range(-1, 1)) * UnityEngine.Random.Range(.5f, 1), true, true, null, true);
                        str = "Effect/SE_Throw_02";
                        Worker = WorkType.Wander;
                        break;
                    //税金员工
                    case WorkType.Taxer:
                        if (!defaultProp)
                            str = "Effect/SE_Throw_02";
                        Worker = WorkType.Wander;
                        BattleManager.Taxer = null;
                        break;
                    case WorkType.Warrior:
                        str = "Effect/SE_Throw_02";
                        Worker = WorkType.Wander;
                        // Shows again the first hidden build whose config ID is 15.
                        foreach (var build in BattleManager.Builds)
                            if (!build.gameObject.activeSelf && build.Cfg.ID == 15)
                            {
                                build.DisPlay();
                                break;
                            }
                        var count = 0;
                        // Reverses the Warrior promotion: up to four Entourage on this side go
                        // back to Hunter.
                        foreach (var student in BattleManager.Students)
                            if (student.worker == WorkType.Entourage && student.belongLeft == belongLeft)
                            {
                                count++;
                                student.Worker = WorkType.Hunter;
                                if (count >= 4)
                                    break;
                            }
                        break;
                    //战士会将武器所对丢出来
                    case WorkType.Entourage:
                        Prop.Creat(skinState["Weapon"], Pos + Vector3.left * Mathf.Sign(UnityEngine.Random.Range(-1, 1)) * UnityEngine.Random.Range(.5f, 1), true, true, null, true);
                        str = "Effect/SE_Throw_02";
                        Worker = WorkType.Wander;
                        break;
                    default:
                        break;
                }
        }
        // Sound is skipped while an archive is loading.
        if(!ArchivesData_SO.isLoad && !string.IsNullOrEmpty(str))
            AudioManager.PlayRes(str, aud, true, 1f, false, 1f);
    }
}
