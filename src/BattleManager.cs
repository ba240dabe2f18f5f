/*
 * Runs one map session: it builds the map, advances a day/night clock, drives the units each frame
 * and each second, sends enemy waves at night, and saves and restores the world. Init creates the
 * manager with its MapCfg, and Start then either rebuilds a saved world through Load or lays out a
 * fresh town through CreatMapBase. Update moves time forward and raises LogicalTick about every
 * 0.1 s. SetLightColor listens to that tick, and crossing a phase boundary calls AtNoon, AtNight,
 * AtLate or AtDawn, which raise the static events other objects subscribe to. AtNight calls
 * CreateEnemyWave, which queues two enemy lists; timers then pop one enemy at a time from the
 * chosen left or right barrack.
 */
using System.Collections.Generic;
using UnityEngine;
using BaseLibrary;
using UnityEngine.EventSystems;
using System.Linq;
using System;
using Random = UnityEngine.Random;
using ArchivesVector3 = BaseLibrary.ArchivesDataBase_SO<ArchivesData_SO>.ArchivesVector3;

/// <summary>
/// Each static accessor below reads through Instance, so all of them need a live BattleManager.
/// Save and Load implement Archives, and Start registers this object in Archives.list.
/// </summary>
public class BattleManager : Singleton<BattleManager>, Archives
{
    /// <summary>
    /// Seconds into the current cycle. It runs from 0 up to 4 * dayTime, and AtDawn then resets it
    /// to 0. Values below 2 * dayTime are day (IsNight is false) and the rest is night.
    /// </summary>
    public float time; // 当前时间
    public int day; // 当前天数
    private MapCfg cfg;
    [SerializeField]
    private NightType nightType;
    [SerializeField]
    private NightType yesternightType = NightType.Red;

    public static SchoolBuild MainBuild;

    [HideInInspector]
    public Transform groundRoot, buildRoot, studentRoot, enemyRoot, backGroundRoot, propRoot, treeRoot;

    [SerializeField]
    private Light light;
    public bool retaliate = false;
    public bool changeNight = false;
    private const float _DayLight = 0.35f;
    /// <summary>
    /// Length of one lighting phase. The four phases (dawn→day, day→dusk, dusk→night, night→dawn)
    /// make a full cycle of 4 * dayTime, so with 60 a day-and-night lasts 240 s.
    /// </summary>
    public int dayTime = 60; // 昼夜交替时间 双倍为一日
    /// <summary>
    /// Base enemy budget. CreateEnemyWave raises it every night, Save stores it rounded to an int
    /// (3.4 becomes 3), and Start seeds it from gameWeek on a new game.
    /// </summary>
    public static float DayTroops;
    [SerializeField]
    private PlayerController player;
    [SerializeField]
    private CreditorController creditor;
    [SerializeField]
    private StudentController taxer;

    [SerializeField]
    private List<StudentController> studentList = new List<StudentController>(); // 地图上的学生
    [SerializeField]
    private List<EnemyController> enemyList = new List<EnemyController>(); // 地图上的敌人
    [SerializeField]
    private List<UnitController> unitList = new List<UnitController>(); // 地图上的单元
    [SerializeField]
    private List<BuildBase> buildList = new List<BuildBase>(); // 地图上的建筑
    [SerializeField]
    private List<BarrackBuild> barrackBuildList = new List<BarrackBuild>(); // 地图上的兵营
    [SerializeField]
    private List<SpuriousLight> lightList = new List<SpuriousLight>(); // 地图上的光源
    [SerializeField]
    private List<Prop> propList = new List<Prop>(); // 地图上的道具
    [SerializeField]
    private List<BuildBase> pendingBuildList = new List<BuildBase>(); // 待建设建筑
    public List<StudentController> waitStudent = new List<StudentController>(); // 待进入建筑

    public int gameWeek = 1;
    /// <summary>
    /// Static, so neither Init nor Start resets it, and the count keeps growing across sessions in
    /// the same run.
    /// </summary>
    private static int unitID = 0;
    public static int Level = 0; // 校区等级
    private Color skyColor = new Color(0.5f, 0.5f, 0);

    /// <summary>
    /// Each entry pairs a recorded building's x (key) with half its width (value). GenerateBuilding
    /// rejects any candidate x closer than value + 2 to a key.
    /// </summary>
    private List<KVP<float, float>> buildingVector = new List<KVP<float, float>>(); // 已创建建筑物的位置和宽度

    public static NightType YesternightType { get => Instance.yesternightType; set => Instance.yesternightType = value; }
    /// <summary>
    /// Every assignment logs the new value as a warning before storing it.
    /// </summary>
    public static NightType NightType { get => Instance.nightType; set { UnityEngine.Debug.LogWarning("变为" + value.ToString()); Instance.nightType = value; } }

    /// <summary>
    /// Post-increment, so each read hands out the current value and uses it up: reading twice from
    /// 0 gives 0, then 1.
    /// </summary>
    public static int UnitID { get => unitID++; }
    /// <summary>
    /// 当前地图配置
    /// </summary>
    public static MapCfg Cfg { get => Instance.cfg; }
    /// <summary>
    /// 地图总宽度
    /// </summary>
    public static int MapSize { get => Instance.cfg.mapSize; }
    /// <summary>
    /// 主城中心的地图坐标
    /// </summary>
    public static float TownVector { get => Instance.cfg.townVect; }

    public static event Action LogicalTick;
    /// <summary>
    /// 天黑前调用
    /// </summary>
    public static event Action OnNight;
    /// <summary>
    /// 天亮前调用
    /// </summary>
    public static event Action OnDawn;
    /// <summary>
    /// 中午前调用
    /// </summary>
    public static event Action OnNoon;
    /// <summary>
    /// 每日变化前调用
    /// </summary>
    public static event Action OnDayTime;

    /// <summary>
    /// cfg is assigned straight after AddComponent, and Unity runs Start later, so Start and
    /// CreatMapBase can already read cfg.
    /// </summary>
    public static void Init(MapCfg cfg)
    {
        GameObject go = new GameObject("BattleManager");
        go.AddComponent<BattleManager>().cfg = cfg;
        go.AddComponent<AfforestManager>();
        PEInputWnd.WndState(true);
    }

    /// <summary>
    /// Writes the world into parallel arrays that share one index per object. Load reads them back
    /// in the same order, so any array added here must be filled for every index and read in step
    /// there.
    /// </summary>
    public void Save(ArchivesData_SO data_SO)
    {
        data_SO.gameWeek = gameWeek;
        data_SO.day = day;
        data_SO.nightType = nightType;
        data_SO.yesternightType = yesternightType;
        // The fractional part of DayTroops is lost here; Load restores the rounded value.
        data_SO.troop = Mathf.RoundToInt(DayTroops);
        data_SO.buildsID = new int[Builds.Count];
        data_SO.buildsPos = new ArchivesVector3[Builds.Count];
        data_SO.buildsHandle = new bool[Builds.Count];
        data_SO.buildsVis = new bool[Builds.Count];
        for (int i = 0; i < Builds.Count; i++)
        {
            data_SO.buildsID[i] = Builds[i].Cfg.ID;
            data_SO.buildsPos[i] = new ArchivesVector3(Builds[i].Pos);
            data_SO.buildsHandle[i] = Builds[i].isHandle;
            data_SO.buildsVis[i] = Builds[i].gameObject.activeSelf;
        }
        data_SO.propsID = new int[Props.Count];
        data_SO.propsPos = new ArchivesVector3[Props.Count];
        for (int i = 0; i < Props.Count; i++)
        {
            data_SO.propsID[i] = Props[i].cfg.ID;
            data_SO.propsPos[i] = new ArchivesVector3(Props[i].transform.position);
        }
        data_SO.unitsID = new int[Units.Count];
        data_SO.unitsPos = new ArchivesVector3[Units.Count];
        data_SO.unitsWealth = new int[Units.Count];
        data_SO.unitsProp = new int[Units.Count];
        data_SO.unitsDir = new bool[Units.Count];
        data_SO.unitsHead = new int[Units.Count];
        data_SO.unitsShoe = new int[Units.Count];
        for (int i = 0; i < Units.Count; i++)
        {
            data_SO.unitsWealth[i] = Units[i].wealth;
            data_SO.unitsPos[i] = new ArchivesVector3(Units[i].Pos);
            data_SO.unitsID[i] = Units[i].attribute.ID;
            // Only students fill direction and equipment. For enemies and the player those slots
            // keep the new array defaults (false and 0).
            switch (Units[i])
            {
                case StudentController go:
                    go.skinState.TryGetValue("Weapon", out int pID);
                    go.skinState.TryGetValue("Head", out int hID);
                    go.skinState.TryGetValue("Shoe", out int sID);
                    data_SO.unitsDir[i] = go.belongLeft;
                    data_SO.unitsProp[i] = pID;
                    data_SO.unitsHead[i] = hID;
                    data_SO.unitsShoe[i] = sID;
                    break;
                case EnemyController go:
                    break;
                case PlayerController go:
                    break;
            }
        }
    }

    /// <summary>
    /// Rebuilds saved building index from playArchive, not from the data_SO handed to Load. count
    /// tracks retries: calls with count 0 to 10 each create an instance, and count 11 returns, so
    /// one index gives at most 11 instances.
    /// </summary>
    private void LoadBuild(int index, int count = 0)
    {
        if (count > 10)
        {
            Debug.LogWarning("陷入死循环，跳出");
            return;
        }
        if (count > 0)
        {
            Debug.LogWarning("重复创建" + count.ToString());
        }
        BuildBase cfg = BuildCfg.Get(ArchivesData_SO.playArchive.buildsID[index]);
        // record is false, so reloaded buildings never enter buildingVector, and later
        // GenerateBuilding calls do not avoid them.
        BuildBase build = CreatBuilding(cfg.gameObject, 0, 0, (cfg is TreeBuild) ? treeRoot : buildRoot, false).GetComponent<BuildBase>();
        build.Pos = ArchivesData_SO.playArchive.buildsPos[index].Value;
        build.gameObject.SetActive(ArchivesData_SO.playArchive.buildsVis[index]);
        if (ArchivesData_SO.playArchive.buildsHandle[index])
        {
            // Handle is deferred 0.1 s. If the instance has been destroyed by then, Unity's null
            // check fails and the index is rebuilt with count + 1.
            GameRoot.CreateTimer(() => { if (build != null) { build.Handle(); } else { LoadBuild(index, count + 1); } }, 0.1f, 1);
        }
    }

    /// <summary>
    /// Restores the clock and the night state, then recreates buildings, props and units. Unit
    /// setup that needs the new object running is deferred by 0.1 s timers. The clock value itself
    /// is not restored, so a loaded game starts from whatever time holds.
    /// </summary>
    public void Load(ArchivesData_SO data_SO)
    {
        gameWeek = data_SO.gameWeek;
        day = data_SO.day;
        DayTroops = data_SO.troop;
        nightType = data_SO.nightType;
        yesternightType = data_SO.yesternightType;
        // PayScale is reset exactly as AtDawn resets it, so a loaded day starts with the base wave
        // multiplier.
        PayScale = 1;
        DayWnd.Refresh(day);
        CameraManager.UpdateSun();
        AudioManager.PlayRes("Effect/6AMChime", true, -1, 1, 0, default);
        // 重建建筑
        for (int i = 0; i < data_SO.buildsID.Length; i++)
        {
            // Buildings whose config is a TributeBuild are not rebuilt at all.
            if (BuildCfg.Get(data_SO.buildsID[i]) is TributeBuild)
                continue;
            // A config with ID 54 that was saved hidden comes back as a Prop_Pyroxene, with a
            // random shift of up to 2 along z (Vector3.forward), instead of as a building.
            if (BuildCfg.Get(data_SO.buildsID[i]).Cfg.ID == 54 && !data_SO.buildsVis[i])
            {
                Prop_Pyroxene.Creat(data_SO.buildsPos[i].Value + UnityEngine.Random.Range(-2f, 2f) * Vector3.forward, 2, false, false, null, false);
            }
            else
                LoadBuild(i);
        }

        // 重建道具
        for (int i = 0; i < data_SO.propsID.Length; i++)
        {
            Prop.Creat(PropCfg.Get(data_SO.propsID[i]), data_SO.propsPos[i].Value, dropped: false);
        }
        // 重建单位
        for (int i = 0; i < data_SO.unitsID.Length; i++)
        {
            UnitController cfg = UnitCfg.Get(data_SO.unitsID[i]);
            // 重建学生，需将其标记为已进入
            if (waitStudent.Find(item => item.attribute.ID == cfg.attribute.ID))
            {
                waitStudent.RemoveAll(item => item.attribute.ID == cfg.attribute.ID);
            }
            Transform root = cfg is EnemyController ? enemyRoot : studentRoot;
            UnitController go = Instantiate(cfg, data_SO.unitsPos[i].Value, new Quaternion(), root);
            go.wealth = data_SO.unitsWealth[i];
            

            // Equipment and state are applied after 0.1 s through timers. The student's facing is
            // set at once.
            switch (go)
            {
                case StudentController s:
                    // A saved weapon of 0 makes the student pick up PropCfg.Get(0) only. A
                    // negative value matches neither branch, and the student is left without a
                    // pickup or a state change.
                    if (data_SO.unitsProp[i] == 0)
                    {
                        var cfg1 = PropCfg.Get(data_SO.unitsProp[i]);
                        s.belongLeft = data_SO.unitsDir[i];
                        GameRoot.CreateTimer(() => { go.PickUp(cfg1); go.State = UnitState.Move; }, 0.1f, 1);
                        break;
                    }
                    // A positive weapon ID first picks up config 0 and then the weapon, head and
                    // shoe configs, in that order, before the student is set to Move.
                    if (data_SO.unitsProp[i] > 0)
                    {
                        var weaponCfg = PropCfg.Get(data_SO.unitsProp[i]);
                        var headCfg = PropCfg.Get(data_SO.unitsHead[i]);
                        var shoeCfg = PropCfg.Get(data_SO.unitsShoe[i]);
                        s.belongLeft = data_SO.unitsDir[i];
                        GameRoot.CreateTimer(
                            () =>
                            {
                                go.PickUp(PropCfg.Get(0));
                                go.PickUp(weaponCfg);
                                go.PickUp(headCfg);
                                go.PickUp(shoeCfg);
                                go.State = UnitState.Move;
                            },
                            0.1f,
                            1);
                        break;
                    }
                    break;
                // Every enemy restored from a save is put into the Surrender state.
                case EnemyController e:
                    GameRoot.CreateTimer(() => { go.State = UnitState.Surrender; }, 0.1f, 1);
                    break;
                // The player itself is instantiated at its saved position above; here only the
                // main camera's x is moved onto it, keeping the camera's y and z.
                case PlayerController p:
                    Vector3 pos = UnityEngine.Camera.main.transform.position;
                    pos.x = data_SO.unitsPos[i].Value.x;
                    UnityEngine.Camera.main.transform.position = pos;
                    break;
            }
        }

        // 通知跳过黎明，免得顺序减学生少招人
        GameRoot.CreateTimer(() => OnDawn?.Invoke(), 0.1f, 1);
    }

    /// <summary>
    /// Setup order matters. The scene roots are looked up by path and must exist before any
    /// building or unit is created. The background and lighting come before Load or CreatMapBase,
    /// and SetLightColor joins LogicalTick last.
    /// </summary>
    void Start()
    {
        Archives.list.Add(this);
        day = 1;
        CameraManager.UpdateSun();

        groundRoot = GameObject.Find("MapRoot/Ground").transform;
        backGroundRoot = GameObject.Find("MapRoot/BackGround").transform;
        buildRoot = GameObject.Find("MapRoot/Build").transform;
        studentRoot = GameObject.Find("MapRoot/Student").transform;
        enemyRoot = GameObject.Find("MapRoot/Enemy").transform;
        propRoot = GameObject.Find("MapRoot/Prop").transform;
        treeRoot = GameObject.Find("MapRoot/Tree").transform;
        light = GameObject.Find("MapRoot/Light").GetComponent<Light>();

        for (int i = 0; i < ArchivesData_SO.playArchive.guide.Length; i++)
        {
            ArchivesData_SO.playArchive.guide[i] = false;
        }

        // The last config in cfg.students is held back unless end flag 3 or 4 is set. With 5
        // configs, 4 go to waitStudent.
        for (int i = 0, c = cfg.students.Count + ((ArchivesData_SO.playArchive.end[3] || ArchivesData_SO.playArchive.end[4]) ? 0 : -1); i < c; i++)
        {
            waitStudent.Add(cfg.students[i]);
        }
        // Even odds of placing the start on either side of the town. With townVect 100 and mapSize
        // 300, x is drawn from 50–70 or 130–150, clamped to 0 and to mapSize at the edges.
        float shift = Random.Range(0, 100) < 50 ? Random.Range(Mathf.Max(0, cfg.townVect - 50), cfg.townVect - 30) : Random.Range(cfg.townVect + 30, Mathf.Min(cfg.townVect + 50, cfg.mapSize));
        Camera.main.transform.position = new Vector3(shift, 5, -10);

        if (!ArchivesData_SO.isLoad)
        {
            // On week 1 this gives −4, so the first nights' wave totals stay low or negative.
            // CreateEnemyWave shows how that plays out.
            DayTroops = -5 + gameWeek;
            Instantiate(cfg.leader, new Vector3(shift, 1.46f, 2), new Quaternion(), studentRoot);

            // 引导
            List<GuideController.GuideInfo> guideInfos = new List<GuideController.GuideInfo>();
            // Four guide steps near the town. Their condition lambdas check, in order: a student
            // with WorkType.None, Level above 0, a prop with ID 3 on the map, and a prop with ID 2
            // on the map.
            guideInfos.Add(new GuideController.GuideInfo(Cfg.townVect + 3, new int[] { 0, 1, 2 }, null, new int[] { 3 }, new string[] { "点按扔出货币\n雇佣学生" }, () => Students.Find(item => item.Worker == WorkType.None), null));
            guideInfos.Add(new GuideController.GuideInfo(Cfg.townVect + 0, new int[] { 0, 1 }, null, new int[] { 4 }, new string[] { "长按进行交互\n升级主校区可以解锁新内容" }, () => Level > 0, null));
            guideInfos.Add(new GuideController.GuideInfo(Cfg.townVect - 7, new int[] { 0, 1 }, null, new int[] { 4 }, new string[] { "长按进行交互\n工人可以建造/维修建筑" }, () => Props.Find(item => item.cfg.ID == 3), null));
            guideInfos.Add(new GuideController.GuideInfo(Cfg.townVect + 7, new int[] { 0, 1 }, null, new int[] { 4 }, new string[] { "长按进行交互\n猎人可以狩猎并保卫学校" }, () => Props.Find(item => item.cfg.ID == 2), null));
            GuideController.SetGuide(guideInfos);
        }

        ResManager.LoadPrefab("Prefab/Object/Creditor_Yellow", false, new Vector3(0, 1.5f, 1));
        List<GameObject> stone = ResManager.LoadObjects<GameObject>("Prefab/Map/Stone_Ground");
        // The background stones are placed with record false, so they don't block later buildings.
        // neglectingUrban is true, so no slot within one interval of the town gets a stone.
        GenerateBuilding(stone, cfg.backDensity, backGroundRoot, 10, 0, false, true, true, false);
        SetLightColor();

        if (ArchivesData_SO.isLoad)
        {
            Load(ArchivesData_SO.playArchive);
        }
        else
        {
            CreatMapBase();
        }
        CameraManager.Init();
        AudioManager.PlayBGM("Water Drop", true, 0.5f);
        // Subscribing here means the phase checks and the lighting start only once the map exists.
        LogicalTick += SetLightColor;
    }

    /// <summary>
    /// Only LogicalTick and OnDawn are cleared. OnNight, OnNoon and OnDayTime keep their
    /// subscribers across a session change.
    /// </summary>
    private void OnDestroy()
    {
        LogicalTick -= SetLightColor;
        //上一局的回调不带入下一局
        LogicalTick = null;
        OnDawn = null;
    }

    /// <summary>
    /// While EndWnd.start or FrontWnd.State is set, the clock, the logical ticks and all unit ticks
    /// stop.
    /// </summary>
    void Update()
    {
        if (EndWnd.start) return;
        if (FrontWnd.State) return;
        // Fires when time has just crossed a multiple of 0.1. Example: with deltaTime 0.016, time
        // 0.205 leaves 0.005 < 0.016, so it fires.
        if ((time += Time.deltaTime) % 0.1f < Time.deltaTime)
        {
            LogicalTick?.Invoke();
        }
        // During a retaliation the clock runs at ten times speed (1 + 9 per second) until one
        // second before night starts at 2 * dayTime.
        if (retaliate && time < 2 * dayTime - 1)
        {
            time += 9 * Time.deltaTime;
        }
        // On a red night the clock is held at 3.5 * dayTime, and the moon paused, while any enemy
        // that is neither surrendered nor Prey remains. Once none remain, time fast-forwards at
        // ten times speed until one second before dawn.
        if (NightType == NightType.Red && time > 3.5f * dayTime)
        {
            if (Enemys.Count(item => item.State != UnitState.Surrender && (item.attribute as EnemyCfg).enemyType != EnemyType.Prey) > 0)
            {
                time = 3.5f * dayTime;
                CameraManager.PauseMoon(true);
            }
            else if (time < 4 * dayTime - 1)
            {
                time += 9 * Time.deltaTime;
                CameraManager.PauseMoon(false);
            }
        }
        UnitTick();
    }

    /// <summary>
    /// Grows with distance from the deepest night at 3 * dayTime. There it is 0.075; at 2 *
    /// dayTime, 4 * dayTime and any daytime value it is 1 * 0.275 + 0.075 = 0.35.
    /// </summary>
    public static float ShadowColor { get => Mathf.Clamp01(Mathf.Abs(Instance.time / Instance.dayTime - 3)) * 0.275f + 0.075f; }
    /// <summary>
    /// Day ratios 0–2 return the fixed 0.35. After that the value rises to 1 at ratio 3 and falls
    /// back, e.g. ratio 2.5 gives 1.35 − 0.5 = 0.85. At ratio 2 the formula also gives 0.35, so it
    /// joins the day value without a jump.
    /// </summary>
    public static float LightColor
    {
        get
        {
            if (Tool.In(Instance.time / Instance.dayTime, 0, 2))
                return _DayLight;
            return Mathf.Clamp01(1.35f - Mathf.Abs(Instance.time / Instance.dayTime - 3));
        }
    }
    /// <summary>
    /// Runs on every LogicalTick. It first fires the phase handlers, then sets the light colour and
    /// angle and eases the sky material colour. Noon, night and late are keyed to windows one
    /// frame's delta wide starting at dayTime, 2 * dayTime and 3 * dayTime; dawn fires whenever
    /// time has reached 4 * dayTime.
    /// </summary>
    private void SetLightColor()
    {
        if (time >= dayTime * 4)
        {
            AtDawn();
        }
        else if (Tool.In(time, dayTime, dayTime + Time.deltaTime))
        {
            AtNoon();
        }
        else if (Tool.In(time, 2 * dayTime, 2 * dayTime + Time.deltaTime))
        {
            AtNight();
        }
        else if (Tool.In(time, 3 * dayTime, 3 * dayTime + Time.deltaTime))
        {
            AtLate();
        }
        
        Color color1 = cfg.dayColor, color2 = cfg.dayColor;
        Color cNight = NightType switch { NightType.Red => cfg.redNightColor, NightType.Blue => cfg.blueNightColor, _ => cfg.nightColor };
        // (int)time is divided as an integer by dayTime to give the phase. Phases 0, 1 and 2 blend
        // dawn→day, day→dusk and dusk→night; 3 and anything higher blend night→dawn.
        switch ((int)time / dayTime)
        {
            case 0:
                color1 = cfg.dawnColor;
                color2 = cfg.dayColor;
                break;
            case 1:
                color1 = cfg.dayColor;
                color2 = cfg.duskColor;
                break;
            case 2:
                color1 = cfg.duskColor;
                color2 = cNight;
                break;
            default:
                color1 = cNight;
                color2 = cfg.dawnColor;
                break;
        }
        // Example with dayTime 60 and time 90: phase 1 and progress 0.5, so the light is half day
        // colour and half dusk colour.
        float progress = (time % dayTime) / (dayTime ); // 0~1 通过color1的比例
        light.color = color1 * (1 - progress) + color2 * progress;
        // The yaw is −135 at time 0, −225 at 2 * dayTime and −135 again at 4 * dayTime, so the
        // light swings 90 degrees out and back over one cycle.
        light.transform.localEulerAngles = new Vector3(45, -225 + Mathf.Abs(dayTime * 2 - time) * (90f / (dayTime * 2)), 0);
        float progress1 = Time.deltaTime * 4;
        // 1 at time = dayTime, 0.5 at 0 and at 2 * dayTime, 0 at 3 * dayTime and −0.5 at 4 *
        // dayTime.
        float colorScale = 1 - 0.5f * Mathf.Abs(time - dayTime) / dayTime;
        float fScale = AfforestManager.CameraAfforestScale();
        // Each channel moves 4 * deltaTime of the way toward its target. The targets are scaled
        // down by AfforestManager.CameraAfforestScale, which also becomes alpha. A red night sends
        // the night share to blue and none to green.
        float r = Mathf.Lerp(skyColor.r, (colorScale) * (1 - fScale), progress1);
        float g = Mathf.Lerp(skyColor.g, NightType == NightType.Red ? 0 : ((1 - colorScale) * (1 - fScale)), progress1);
        float b = Mathf.Lerp(skyColor.b, NightType == NightType.Red ? ((1 - colorScale) * (1 - fScale)) : 0, progress1);
        float a = Mathf.Lerp(skyColor.a, fScale, progress1);
        skyColor = new Color(r, g, b, a);
        CameraManager.Instance.skyMat.SetColor("_Scale", skyColor);
    }

    /// <summary>
    /// Sets up the night. The creditor is hidden and the current debt copied into showDebt, and
    /// music and student orders follow NightType. The enemy wave is built before OnNight and
    /// OnDayTime fire. Finally the retaliate and changeNight flags are cleared and tonight's type
    /// is recorded for tomorrow's noon check.
    /// </summary>
    private void AtNight()
    {
        CreditorController.Instance.gameObject.SetActive(false);
        showDebt = BoxManager.debt;
        CameraManager.UpdateMoon(false);
        switch (NightType) 
        {
            case NightType.Red:
                AudioManager.PlayBGM("Oxygen Destroyer", true, 1f);
                AudioManager.PlayRes("Effect/Night_WolfHowl_0" + UnityEngine.Random.Range(1, 5).ToString(), true, -1, 0.25f, 0, default);
                foreach (var item in Students)
                {
                    item.State = UnitState.Move;
                }
                break;
            case NightType.Blue:
                break;
            default:
                AudioManager.PlayRes("Effect/Night_WolfHowl_0" + UnityEngine.Random.Range(1, 5).ToString(), true, -1, 0.25f, 0, default);
                AudioManager.PlayBGM("theme_" + Tool.RandomTake(new List<string>() { "69", "92" }), true, 1f);
                foreach (var item in Students)
                {
                    // On a normal night, only a Warrior or Entourage that is working or attacking
                    // keeps its state. Every other student is sent to Move.
                    if (item.Worker is not (WorkType.Warrior or WorkType.Entourage) || item.State is not (UnitState.Work or UnitState.Attack))
                        item.State = UnitState.Move;
                }
                break;
        }
        CreateEnemyWave();
        OnNight?.Invoke();
        OnDayTime?.Invoke();
        retaliate = false;
        changeNight = false;
        yesternightType = NightType;
    }

    /// <summary>
    /// Starts a new day. The clock is reset and the day counted, the debt multiplier set back to 1,
    /// and every student set to Move. OnDawn and OnDayTime fire, then the archive is saved.
    /// </summary>
    private void AtDawn()
    {
        time = 0;
        day++;
        PayScale = 1;
        DayWnd.Refresh(day);
        CameraManager.UpdateSun();
        AudioManager.PlayRes("Effect/6AMChime", true, -1, 1, 0, default);
        // This switch reads the type of the night just ended. After a blue night the background
        // music is left unchanged.
        switch (NightType)
        {
            case NightType.Red:
                AudioManager.PlayBGM("Water Drop", true, 0.5f);
                break;
            case NightType.Blue:
                break;
            default:
                AudioManager.PlayBGM("Water Drop", true, 0.5f);
                break;
        }
        foreach (var item in Students)
        {
            item.State = UnitState.Move;
        }
            OnDawn?.Invoke();
        OnDayTime?.Invoke();
        ArchivesData_SO.Save(false);
    }

    /// <summary>
    /// Chooses tonight's type and may bring in a waiting student. While retaliating it does nothing
    /// at all, not even raise OnNoon.
    /// </summary>
    private void AtNoon()
    {
        if (!retaliate)
        {
            // The later rules override the earlier ones. changeNight keeps a preset type, every
            // fifth day is Red, and a day after a Red night is Blue: day 5 is Red, day 6 Blue, day
            // 10 Red again.
            if (!changeNight)
                NightType = NightType.Normal;
            if (day % 5 == 0)
                NightType = NightType.Red;
            if (!retaliate && YesternightType == NightType.Red)
                NightType = NightType.Blue;
            OnNoon?.Invoke();
            OnDayTime?.Invoke();
            // Half the time one random waiting student leaves the list and spawns near a random
            // NestBuild with belong 0. The int Random.Range offset is −3 to 2.
            if (UnityEngine.Random.Range(0, 100) < 50 && waitStudent.Count > 0)
            {
                StudentController unit = Tool.RandomTake(waitStudent);
                waitStudent.Remove(unit);
                Instance.CreateUnit(unit, Tool.RandomTake(Builds.FindAll(item => item is NestBuild && item.belong == 0)).Pos.x + Random.Range(-3, 3));
            }
        }
    }

    private void AtLate()
    {
        OnDayTime?.Invoke();
    }

    public static bool IsNight { get => Instance.time >= 2 * Instance.dayTime; }
    /// <summary>
    /// Daytime counts as safe only while no retaliation is running; a blue night is safe
    /// throughout.
    /// </summary>
    public static bool IsSafetyTime { get => (!Instance.retaliate && Instance.time < 2 * Instance.dayTime) || NightType == NightType.Blue; }

    /// <summary>
    /// 生成建筑地基
    /// </summary>
    private void CreatMapBase()
    {
        // Lays out the starting town: the main building at townVect and, on each side, an
        // unrecorded build 0 at ±12, a random tower at ±10, and build 22 at ±13 and ±21, then
        // three starting soldiers at −3, 0 and +3.
        List<GameObject> tower = ResManager.LoadObjects<GameObject>("Prefab/Build/Tower_Base");
        List<GameObject> wall = ResManager.LoadObjects<GameObject>("Prefab/Build/Wall_Base");
        ResManager.LoadRes<GameObject>("Prefab/Build/Flag1");

        CreatBuilding(cfg.mainBuild.gameObject, cfg.townVect, 0);

        CreatBuilding(0, cfg.townVect - 12, -3, null, false);
        CreatBuilding(0, cfg.townVect + 12, -3, null, false);
        CreatBuilding(Tool.RandomTake(tower), cfg.townVect + 10, 0);
        CreatBuilding(Tool.RandomTake(tower), cfg.townVect - 10, 0);
        CreatBuilding(22, cfg.townVect + 13, 0);
        CreatBuilding(22, cfg.townVect - 13, 0);
        CreatBuilding(22, cfg.townVect + 21, 0);
        CreatBuilding(22, cfg.townVect - 21, 0);

        #region 生成初始学生

        // Each of the three soldiers is drawn from cfg.soldiers on its own, so repeats are
        // possible.
        Instantiate(Tool.RandomTake(cfg.soldiers), new Vector3(cfg.townVect + 3, 1.46f, 2), new Quaternion(), studentRoot);
        Instantiate(Tool.RandomTake(cfg.soldiers), new Vector3(cfg.townVect - 3, 1.46f, 2), new Quaternion(), studentRoot);
        Instantiate(Tool.RandomTake(cfg.soldiers), new Vector3(cfg.townVect + 0, 1.46f, 2), new Quaternion(), studentRoot);

        #endregion
    }

    /// <summary>
    /// 生成建筑
    /// </summary>
    public void CreatMapBuild()
    {
        // Fills the wider map: walls and towers with random scale, drillers on wider 20-unit
        // slots, each special building in free space, and a row of pyroxene props running from the
        // town toward the player.
        List<GameObject> tower = ResManager.LoadObjects<GameObject>("Prefab/Build/Tower_Base");
        List<GameObject> wall = ResManager.LoadObjects<GameObject>("Prefab/Build/Wall_Base");
        #region 生成建筑

        // neglectingUrban is false, so these may also land near the town, as long as they keep
        // clear of recorded buildings.
        GenerateBuilding(wall, cfg.wallDensity, buildRoot, 10, randomScale: true, neglectingUrban: false);
        GenerateBuilding(tower, cfg.towerDensity, buildRoot, 10, randomScale: true, neglectingUrban: false);
        GenerateBuilding(new List<GameObject>() { 
            ResManager.LoadRes<GameObject>("Prefab/Build/drill_Base", null, false) }, 
            cfg.drillerDensity, buildRoot, 20, neglectingUrban: false);

        for (int i = 0, c = cfg.specialBuild.Count; i < c; i++)
        {
            // The search covers 0.4 * MapSize centred on the town and asks for a gap wider than 4.
            // The buildings are placed at the midpoint FindSpaceF returns.
            CreatBuilding(cfg.specialBuild[i], FindSpaceF(new Vector3(TownVector, 1.5f, 4), MapSize * 0.4f, 4, true), 0, buildRoot);
        }

        // Example: townVect 100, player at 150. dir is 1 and xStart 114, so delta = (150 − 3 −
        // 114) / 22 = 1.5, and props go at 114, 115.5 … 145.5.
        int dir = Player.Pos.x < cfg.townVect ? -1 : 1;
        float xStart = cfg.townVect + dir * 14, delta = (Player.Pos.x - dir * 3 - xStart) / 22f;
        for (int i = 0; i < 22; i++)
        {
            Prop_Pyroxene.Creat(new Vector3(xStart + delta * i, 2, 2), 1, false, true, null, true);
        }

        #endregion
    }

    /// <summary>
    /// 生成对象集合
    /// </summary>
    /// <param name="list">地图建筑集合</param>
    /// <param name="density">建筑物密度</param>
    /// <param name="root">建筑物的父物体</param>
    /// <param name="interval">建筑生成的间隔</param>
    /// <param name="shiftZ">地图深度偏移</param>
    /// <param name="randomRotate">随机旋转</param>
    /// <param name="randomScale">随机缩放</param>
    /// <param name="neglectingUrban">忽略校区建筑</param>
    private void GenerateBuilding(List<GameObject> build, float density, Transform root, int interval = 10, float shiftZ = 0, 
        bool randomRotate = false, bool randomScale = false, bool neglectingUrban = false, bool record = true)
    {
        // Walks slots of width interval. With mapSize 100 and interval 10, i takes the values 5,
        // 15 … 85, nine slots. density is roughly the expected number of objects per slot.
        for (int i = interval / 2, c = cfg.mapSize - interval / 2; i < c; i += interval)
        {
            // Each placement subtracts another random 0–1, so density 2 gives about two objects
            // per slot, and density under 1 sometimes gives none.
            float xDensity = density - Random.Range(0, 1f);
            int fail = 0;
            while (xDensity > 0)
            {
                float shiftX = i + Random.Range(0, (float)interval);
                // Overlap test against recorded buildings only: the candidate must be more than
                // half that building's width + 2 away from its x.
                var item = buildingVector.Find(item => Mathf.Abs(shiftX - item.key) < item.value + 2);
                // The town test uses the slot start i, not shiftX, so a slot near the town fails
                // every try and is dropped after its 16th failure.
                if (item != null || (neglectingUrban && Mathf.Abs(i - cfg.townVect) < interval))
                {
                    if (++fail > 15)
                        break;
                    continue;
                }
                xDensity -= Random.Range(0, 1f);

                GameObject go = CreatBuilding(Tool.RandomTake(build), shiftX, shiftZ, root, record);
                if (randomRotate)
                    go.transform.localEulerAngles += new Vector3(0, Random.Range(-10, 10), 0);
                if (randomScale)
                    go.transform.localScale = new Vector3(Random.Range(0.7f, 1.2f), Random.Range(0.7f, 1.2f), Random.Range(0.7f, 1.2f));
            }
        }
    }

    /// <summary>
    /// Count-based overload: tries to place count objects, each at a random x. Each object gets at
    /// most nine tries (fail 1 to 9) and is skipped if none fits.
    /// </summary>
    private void GenerateBuilding(List<GameObject> build, int count, Transform root, int interval = 10, float shiftZ = 0,
        bool randomRotate = false, bool randomScale = false, bool neglectingUrban = false, bool record = true)
    {
        for (int i = 0; i < count; i++)
        {
            int fail = 0;
            while (++fail < 10)
            {
                // mapSize is an int, so the int Random.Range is used: shiftX is a whole number
                // from 0 to mapSize − 1.
                float shiftX = Random.Range(0, cfg.mapSize);
                if (neglectingUrban && Mathf.Abs(cfg.townVect - shiftX) < interval)
                    continue;
                var item = buildingVector.Find(item => Mathf.Abs(shiftX - item.key) < item.value + 2);
                if (item != null)
                    continue;
                GameObject go = CreatBuilding(Tool.RandomTake(build), shiftX, shiftZ, root, record);
                if (randomRotate)
                    go.transform.localEulerAngles += new Vector3(0, Random.Range(-10, 10), 0);
                if (!randomScale)
                    break;
                go.transform.localScale = new Vector3(Random.Range(0.7f, 1.2f), Random.Range(0.7f, 1.2f), Random.Range(0.7f, 1.2f));
                break;
            }
        }
    }

    /// <summary>
    /// 生成一个建筑，并交由物体本身判断显示backpack
    /// </summary>
    /// <param name="buildId">建筑Id</param>
    /// <param name="shiftX">x轴位置</param>
    /// <param name="shiftZ">z轴偏移</param>
    /// <param name="root">父物体</param>
    /// <param name="record">是否记录在建筑位置中</param>
    /// <returns></returns>
    public static GameObject CreatBuilding(int buildId, float shiftX, float shiftZ, Transform root = null, bool record = true)
    {
        // Looks up the prefab by config ID and forwards to the GameObject overload.
        return CreatBuilding(BuildCfg.Get(buildId).gameObject, shiftX, shiftZ, root, record);
    }

    /// <summary>
    /// 生成一个建筑，并交由物体本身判断显示backpack
    /// </summary>
    /// <param name="build">预设体</param>
    /// <param name="shiftX">x轴位置</param>
    /// <param name="shiftZ">z轴偏移</param>
    /// <param name="root">父物体</param>
    /// <param name="record">是否记录在建筑位置中</param>
    /// <returns></returns>
    public static GameObject CreatBuilding(GameObject build, float shiftX, float shiftZ, Transform root = null, bool record = true)
    {
        // Every building is spawned at y 1.5. z is the parent's z plus shiftZ plus up to ±0.2 of
        // jitter, so overlapping sprites don't share a depth.
        if (root == null)
            root = Instance.buildRoot;
        BuildBase build1 = build.GetComponent<BuildBase>();
        if (record)
            Instance.buildingVector.Add(new KVP<float, float>(shiftX, build1 ? build1.width * 0.5f : 1));
        GameObject go = Instantiate(build, new Vector3(shiftX, 1.5f, root.position.z + shiftZ + Random.Range(-0.2f, 0.2f)), new Quaternion(), root);
        if (build1 && build1.Cfg.HasFlag(BuildFlag.RandomRotate))
            go.transform.localEulerAngles += new Vector3(0, Random.Range(-10, 10), 0);
        if (build1 && build1.Cfg.HasFlag(BuildFlag.RandomScale))
            go.transform.localScale = new Vector3(Random.Range(0.7f, 1.2f), Random.Range(0.7f, 1.2f), Random.Range(0.7f, 1.2f));
        // With BuildFlag.Direction, buildings right of the town are mirrored on x, so left and
        // right sides face opposite ways.
        if (build1 && build1.Cfg.HasFlag(BuildFlag.Direction) && shiftX > Cfg.townVect)
            go.transform.localScale = new Vector3(-go.transform.localScale.x, go.transform.localScale.y, go.transform.localScale.z);
        return go;
    }

    /// <summary>
    /// Returns the midpoint of the range FindSpaceV found. If no gap was found that range is (0,
    /// 0), so the result is 0.
    /// </summary>
    public static float FindSpaceF(Vector3 pos, float range, float size, bool ignoreFoundation = false, bool debug = false)
    {
        var v = FindSpaceV(pos, range, size, ignoreFoundation, debug);
        return (v.x + v.y) * 0.5f;
    }

    /// <summary>
    /// Builds a list of free gaps along x inside range, centred on pos.x, and returns the range of
    /// valid centres for an object of width size. Example: the first gap wide enough is (10, 20)
    /// and size is 4, so the result is (12, 18).
    /// </summary>
    public static Vector2 FindSpaceV(Vector3 pos, float range, float size, bool ignoreFoundation = false, bool debug = false)
    {
        // 范围内的所有建筑，按照地图横坐标排序
        List<BuildBase> list;
        // The two modes pick opposite sets. ignoreFoundation leaves out buildings flagged
        // IgnoreFind or Foundation; otherwise only IgnoreFind buildings count as obstacles.
        if (ignoreFoundation)
        {
            list = Builds.FindAll(build => !build.Cfg.HasFlag(BuildFlag.IgnoreFind) && !build.Cfg.HasFlag(BuildFlag.Foundation) && Tool.CollisionDis(pos, build) < range / 2).OrderBy(build => build.Pos.x).ToList();
        }
        else
        {
            list = Builds.FindAll(build => build.Cfg.HasFlag(BuildFlag.IgnoreFind) && Tool.CollisionDis(pos, build) < range / 2).OrderBy(build => build.Pos.x).ToList();
        }

        List<Vector2> allSpace = new List<Vector2>();
        float xStart = pos.x - range / 2;

        if (debug)
        {
            Debug.LogWarning("起点" + pos.x + "范围" + range + "尺寸" + size + " (" + (pos.x - range / 2) + "," + (pos.x + range / 2) + ")");
        }

        // Sweeps the buildings left to right. The stretch from xStart to a building's left edge
        // counts as a gap only when Tool.CollisionDis puts the building more than 1 away from
        // xStart.
        for (int i = 0, c = list.Count; i < c; i++)
        {
            if (Tool.CollisionDis(list[i], new Vector3(xStart, list[i].Pos.y, list[i].Pos.z)) > 1)
            {
                allSpace.Add(new Vector2(xStart, list[i].Pos.x - list[i].width / 2));
                if (debug)
                {
                    Debug.LogWarning("添加候选项" + allSpace[^1]);
                }
            }
            // Clamped to the window's left edge, so a building that sticks out past the start
            // can't push the sweep leftward.
            xStart = Mathf.Max(list[i].Pos.x + list[i].width / 2, pos.x - range / 2);
        }
        if (pos.x + range / 2 - xStart > 1)
        {
            allSpace.Add(new Vector2(xStart, pos.x + range / 2));
            if (debug)
            {
                Debug.LogWarning("添加最后一个候选项" + allSpace[^1]);
            }
        }

        // 按大小过滤空余位置
        Vector2 v = allSpace.FirstOrDefault(item => item.y - item.x > size);
        // With no gap wider than size, the narrowest gap gives a 1-unit range around its centre.
        // With no gap at all, the default (0, 0) is returned.
        if (v == default)
        {
            // 没大小合适的位置
            v = allSpace.OrderBy(item => item.y - item.x).FirstOrDefault();
            if (v == default)
            {
                return v;
            }
            else
            {
                v = new Vector2((v.y + v.x) / 2 - 0.5f, (v.y + v.x) / 2 + 0.5f);
                if (debug)
                {
                    Debug.LogWarning("返回普通结果" + v);
                }
            }
        }
        else
        {
            if (debug)
            {
                Debug.LogWarning("返回好结果" + v);
            }
            // The leftmost gap that fits is shrunk by size / 2 at each end, so any x in the result
            // leaves room for the whole object.
            v += new Vector2(size / 2, -size / 2);
        }
        return v;
    }

    /// <summary>
    /// 判断建造位置是否在安全区
    /// </summary>
    /// <param name="x"></param>
    /// <returns></returns>
    public static bool IsSafetyZone(float x)
    {
        // Compares x with the range from one unit right of Flags[0] to one unit left of Flags[1].
        // Both flags must exist.
        return Tool.In(x, BuildBase.Flags[0].Pos.x + 1, BuildBase.Flags[1].Pos.x - 1);
    }

    /// <summary>
    /// 判断建造位置是否在安全区
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public static bool IsSafetyZone(Vector3 pos)
    {
        return IsSafetyZone(pos.x);
    }


    /// <summary>
    /// Live registries of the objects on the map. They are filled and emptied by the objects
    /// themselves, which this class doesn't show.
    /// </summary>
    public static PlayerController Player { get => Instance.player; set => Instance.player = value; }
    public static CreditorController Creditor { get => Instance.creditor; set => Instance.creditor = value; }
    public static StudentController Taxer { get => Instance.taxer; set => Instance.taxer = value; }
    public static List<StudentController> Students { get => Instance.studentList; }
    public static List<EnemyController> Enemys { get => Instance.enemyList; }
    public static List<UnitController> Units { get => Instance.unitList; }
    public static List<BuildBase> Builds { get => Instance.buildList; }
    public static List<BarrackBuild> BarrackBuilds { get => Instance.barrackBuildList; }
    public static List<SpuriousLight> Lights { get => Instance.lightList; }
    public static List<Prop> Props { get => Instance.propList; }
    public static List<BuildBase> PendingBuilds { get => Instance.pendingBuildList; }

    #region 多个单位
    /// <summary>
    /// 单位逻辑帧
    /// </summary>
    private void UnitTick()
    {
        // Per-frame pass: dead units are destroyed and active ones get TickFrame.
        for (int i = 0, c = Units.Count; i < c; i++)
        {
            if (Units[i].State == UnitState.Dead)
            {
                DestroyImmediate(Units[i].gameObject);
                // Stepping i and c back relies on DestroyImmediate taking the unit out of Units
                // straight away.
                i--; c--;
            }
            else if (Units[i].gameObject.activeSelf)
            {
                Units[i].TickFrame();
            }
        }
        // Once per second, skipping the zero instant, active units get TickSecond and each pending
        // build that MeetWorker approves looks for a worker.
        if (time > Time.deltaTime && time % 1 < Time.deltaTime)
        {
            for (int i = 0, c = Units.Count; i < c; i++)
            {
                if (!Units[i].gameObject.activeSelf)
                    continue;
                Units[i].TickSecond();
            }
            for (int i = 0, c = PendingBuilds.Count; i < c; i++)
            {
                if (!PendingBuilds[i].MeetWorker()) continue;
                PendingBuilds[i].FindWorker();
            }
        }
    }
    #endregion

    #region 

    public float showDebt;

    /// <summary>
    /// Queue of enemy prefabs for each side: index 0 is left, 1 is right. CreateEnemyWave appends
    /// to it and CreateEnemy consumes it from the front, so entries not spawned the previous night
    /// stay ahead of new ones.
    /// </summary>
    private List<EnemyController>[] enemyWave = new List<EnemyController>[2] { new List<EnemyController>(), new List<EnemyController>() };
    /// <summary>
    /// Seconds between spawns for each side, set when the wave is built.
    /// </summary>
    private static float[] enemyWaveInterval = new float[2];
    /// <summary>
    /// 生成今日波次
    /// </summary>
    public void CreateEnemyWave()
    {
        // Week 1 example: starting from −4, the first night adds 2.1 and gives −1.9, so with no
        // debt the total is negative and no enemies come. Night 2 adds 2.2, giving 0.3.
        DayTroops += 2 + Instance.day * 0.1f;
        // The debt term is capped at 2 * day. With debt 100 on day 3, min(15, 6) adds 6. The sum
        // is scaled by PayScale and a random 0.9–1.1.
        float total = Random.Range(0.9f, 1.1f) * (DayTroops + Mathf.Min(0.15f * BoxManager.debt, 2 * day)) * PayScale;
        switch (NightType)
        {
            case NightType.Red:
                total *= 1.6f;
                break;
            case NightType.Blue:
                total = 0;
                break;
        }
        Debug.LogWarning("敌人值" + total + "债务 " + BoxManager.debt + "还债系数" + PayScale + "  基于债务的敌人" + Mathf.Min(0.15f * BoxManager.debt, 2 * day) + " 基础敌人" + DayTroops);
        // Candidates are the prefabs under Prefab/Enemy whose earliest day has been reached. Types
        // limited to red nights get probability 0 on other nights.
        List<EnemyController> enemies = ResManager.LoadObjects<EnemyController>("Prefab/Enemy").FindAll(item => (item.attribute as EnemyCfg).earliest <= day);
        List<float> probability = enemies.ConvertAll(item => { 
            var cfg = item.attribute as EnemyCfg;
            if(cfg.onlyRedNights && NightType != NightType.Red) return 0;
            return cfg.probability; });
        List<float> weight = enemies.ConvertAll(item => (item.attribute as EnemyCfg).weight);

        float probabilityTotal = Tool.Sum(probability);
        
        // Both sides get the full total on their own, so the two waves have roughly equal strength
        // but separate random contents.
        for (int i = 0; i < 2; i++)
        {
            float waveTotal = total;
            // Any positive total puts a FlagMan at the head of the wave.
            if (waveTotal > 0) // 首只敌人
            {
                enemyWave[i].Add(ResManager.LoadRes<EnemyController>("Prefab/Enemy/FlagMan"));
            }
            // Draws weighted by probability and subtracts each enemy's weight until the budget is
            // spent. A total of 0.3 therefore gives FlagMan plus enough enemies to use up 0.3 of
            // weight.
            while (waveTotal > 0)
            {
                EnemyController e = Tool.RandomTake(enemies, probability, probabilityTotal, out int index);
                waveTotal -= weight[index];
                enemyWave[i].Add(e);
            }
            // Spreads a wave over about half a phase. With dayTime 60 and 9 enemies, 30 / 10 = 3
            // is clamped to 1.5; with 99 enemies, 0.3 becomes 0.4.
            enemyWaveInterval[i] = Mathf.Clamp(dayTime * 0.5f / (enemyWave[i].Count + 1), 0.4f, 1.5f);
            Debug.LogWarning("敌人数量" + enemyWave[i].Count);
        }

        // Spawning is scheduled only when the wave is built within 2 s after night starts, which
        // is the case when AtNight calls it.
        if (time < dayTime * 2 + 2)
        {
            Debug.LogWarning("满足时间");
            if (SetDeploymentBuild(true) && enemyWave[0].Count > 0)
            {
                Debug.LogWarning("满足左出兵点");
                // Barracks farther from their flag start earlier. The delay is half a phase minus
                // half the distance, with at least 10 s: dayTime 60 and distance 20 give 30 − 10 =
                // 20 s.
                float shift = Tool.LogicDis(barrackLeft, BuildBase.Flags[0].Pos) / 2;
                GameRoot.CreateTimer(() => {
                    CreateEnemy(true);
                    AudioManager.PlayRes("Effect/UI_Alarm", true, -1, 0.5f, 2, BuildBase.Flags[0].Pos);
                }, Mathf.Max(dayTime * 0.5f - shift, 10), 1); 
            }
            if (SetDeploymentBuild(false) && enemyWave[1].Count > 0)
            {
                Debug.LogWarning("满足右出兵点");
                float shift = Tool.LogicDis(barrackRight, BuildBase.Flags[1].Pos) / 2;
                GameRoot.CreateTimer(() =>
                {
                    CreateEnemy(false);
                    AudioManager.PlayRes("Effect/UI_Alarm", true, -1, 0.5f, 2, BuildBase.Flags[1].Pos);
                }, Mathf.Max(dayTime * 0.5f - shift, 10), 1);
            }
            showList1 = enemyWave[0];
            showList2 = enemyWave[1];
        }
    }

    #region 演示

    [DisplayOnlyRun]
    [SerializeField]
    private List<EnemyController> showList1;
    [DisplayOnlyRun]
    [SerializeField]
    private List<EnemyController> showList2;
    #endregion

    [SerializeField]
    private BarrackBuild barrackLeft;
    [SerializeField]
    private BarrackBuild barrackRight;
    /// <summary>
    /// Multiplier on the enemy total. Set to 1 at each dawn and on load.
    /// </summary>
    public static float PayScale;

    /// <summary>
    /// 设置出兵点，若返回false则说明未设置成功（无建筑）
    /// </summary>
    /// <param name="isLeft"></param>
    /// <returns></returns>
    private bool SetDeploymentBuild(bool isLeft)
    {
        // Left picks the Tool.IsLeft barrack with the largest x, right the other kind with the
        // smallest x. With no candidate the old field is kept, and the method reports whether that
        // field is still a live object.
        if (isLeft)
        {
            var list = BarrackBuilds.FindAll(item => item != null && Tool.IsLeft(item.Pos.x));
            if (list.Count > 0)
            {
                barrackLeft = list.OrderByDescending(item => item.Pos.x).ToList()[0];
            }
            return barrackLeft != null;
        }
        else
        {
            var list = BarrackBuilds.FindAll(item => item != null && !Tool.IsLeft(item.Pos.x));
            if (list.Count > 0)
            {
                barrackRight = list.OrderBy(item => item.Pos.x).ToList()[0];
            }
            return barrackRight != null;
        }
    }

    /// <summary>
    /// Spawns one queued enemy at the side's barrack and reschedules itself after that side's
    /// interval, until the queue is empty. If the barrack is gone it picks another before spawning;
    /// with none left, the chain stops.
    /// </summary>
    private void CreateEnemy(bool isLeft)
    {
        int index = isLeft ? 0 : 1;
        BarrackBuild barrack = isLeft ? barrackLeft : barrackRight;
        if (barrack == null)
        {
            if (SetDeploymentBuild(isLeft))
            {
                CreateEnemy(isLeft);
            }
            return;
        }
        if (enemyWave[index].Count > 0)
        {
            UnitController ec = CreateUnit(enemyWave[index][0], barrack.transform.position.x);
            // Health grows with the day. On day 10 a 100-hp enemy gets floor(100 * 1.1 + 0.5) =
            // 110.
            ec.hp = Mathf.FloorToInt(ec.hp * (1 + day * 0.01f) + day * 0.05f);
            enemyWave[index].RemoveAt(0);
            GameRoot.CreateTimer(() => CreateEnemy(isLeft), enemyWaveInterval[index], 1);
            showList1 = enemyWave[0];
            showList2 = enemyWave[1];
        }
    }

    /// <summary>
    /// 创建单位
    /// </summary>
    /// <param name="unit">由这个模板创建</param>
    /// <param name="shiftX">生成位置</param>
    /// <returns>返回生成的对象</returns>
    public UnitController CreateUnit(UnitController unit, float shiftX)
    {
        // Units spawn at y 1.5 and z 2 ± 1, under enemyRoot for enemies and studentRoot for
        // everything else.
        return Instantiate(unit, new Vector3(shiftX, 1.5f, 2 + Random.Range(-1f, 1f)), new Quaternion(), unit is EnemyController ? Instance.enemyRoot : Instance.studentRoot);
    }

    #endregion
}
