/*
 * Keeps a row of ground cells, each grid world units wide, and lays out the opening map of
 * forests, clearings, schools and enemy buildings. Each cell moves one terrain stage at a time
 * from a current type toward a target type. Set starts or reverses a cell's change.
 * UpdateAfforest, hooked to BattleManager's logical tick, advances the changing cells and passes
 * finished source cells on to their neighbours. Any finished step makes UpdateForest rebuild the
 * forest and plain spans from tree positions and spawn nests and farms in settled desert. Start
 * either loads a save through Load or generates a new map; both paths create the ground planes
 * whose renderers each cell drives.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class AfforestManager : Singleton<AfforestManager>, Archives
{
    /// <summary>
    /// One cell's terrain state: nowtype is the stage shown, targetType the stage it is moving to,
    /// and left, middle and right are growth fronts from the cell's left edge, centre and right
    /// edge. A front at 0 is inactive; Add grows only positive fronts, and once their sum reaches 1
    /// Complete moves nowtype one stage. Each change is pushed to the cell's renderers as material
    /// values.
    /// </summary>
    [Serializable] public class Afforest
    {
        /// <summary>
        /// Growth per Add call; a single front restarted at 0.002 needs about 499 more calls to
        /// reach 1, and two active fronts get there in half as many.
        /// </summary>
        const float _AddValue = 0.002f;
        [SerializeField] AfforestType nowtype;
        [SerializeField] AfforestType targetType;
        public AfforestType TargetType
        {
            get
            {
                return targetType;
            }
            // Shows nowtype as the main texture and the target as the blend texture, then calls
            // Add, so every assignment, including TargetType++ in Set, also advances the active
            // fronts by one step.
            set
            {
                targetType = value;
                if (renderers != null)
                    Tool.StartSetMat(renderers)
                     .Set(new string[] { "_MainTex", "_BlendTex" }, new Sprite[] { Instance.GetSprite(nowtype), Instance.GetSprite(targetType) })
                     .End();
                Add();
            }
        }
        public AfforestType Type
        {
            get
            {
                return nowtype;
            }
            set
            {
                nowtype = value;
                if (renderers != null)
                    Tool.StartSetMat(renderers)
                     .Set(new string[] { "_MainTex", "_BlendTex" }, new Sprite[] { Instance.GetSprite(nowtype), Instance.GetSprite(targetType) })
                     .End();
                Add();
            }
        }

        public float left;
        public float middle;
        public float right;

        /// <summary>
        /// Binds renderers made after a load and re-applies both textures and the front scales by
        /// assigning each property to itself; each assignment runs Add, so active fronts gain 2 ×
        /// 0.002 here.
        /// </summary>
        public void Refresh(List<Renderer> renderers)
        {
            this.renderers = renderers;
            Type = Type;
            TargetType = TargetType;
        }

        public List<Renderer> renderers;
        /// <summary>
        /// Set with isSource true marks this; when the cell finishes a step UpdateAfforest passes
        /// the change to both neighbours once and clears it.
        /// </summary>
        public bool source;

        /// <summary>
        /// Returns the new front sum so UpdateAfforest can test it against 1 in the same call.
        /// </summary>
        public float Add()
        {
            if (left > 0)
                left += _AddValue;
            if (middle > 0)
                middle += _AddValue;
            if (right > 0)
                right += _AddValue;
            if (renderers != null)
                Tool.StartSetMat(renderers)
                    .Set(new string[] { "_LeftScale", "_MiddleScale", "_RightScale" }, new float[] { left, middle, right })
                    .End();
            return Value;
        }
        public float Value => left + middle + right;
        /// <summary>
        /// Called by UpdateAfforest once Value reaches 1. Example: nowtype 0, target 2, middle 1.0:
        /// up is false, nowtype becomes 1, middle restarts at 0.002 and the next stage begins; when
        /// a step lands on the target all fronts go to 0, so Value 0 marks the cell as settled.
        /// </summary>
        public bool Complete()
        {
            // Taken before the step, so it is true when the cell was at or above its target.
            bool up = nowtype >= targetType;
            if (nowtype != targetType)
            {
                AfforestType ntype = (nowtype < targetType) ? nowtype + 1 : nowtype - 1;
                Type = ntype;
            }
            // Fronts that were active restart at one step so the next stage replays from the same
            // edges; inactive ones stay 0. Both paths return up.
            if (nowtype != targetType)
            {
                if (left > 0) left = _AddValue;
                if (middle > 0) middle = _AddValue;
                if (right > 0) { right = _AddValue; return up; }
            }
            else
            {
                left = 0;
                middle = 0;
                right = 0;
            }
            return up;
        }
    }

    /// <summary>
    /// Indexed by (int)AfforestType in GetSprite, in the load order set in Start.
    /// </summary>
    Sprite[] afforestSprite;

    /// <summary>
    /// One entry per grid cell at index WS2AFS(world x), covering x from -15 to MapSize + 15.
    /// </summary>
    [SerializeField] Afforest[] afforestList;
    [SerializeField] NestBuild nest;
    [SerializeField] ForestFarmBuild forestFarm;
    /// <summary>
    /// Spans as (start x, end x) pairs in world units; Start fills them during generation and
    /// UpdateForest rebuilds them from the trees.
    /// </summary>
    public List<Vector2> forest = new List<Vector2>();
    public List<Vector2> plain = new List<Vector2>();
    public const int grid = 5;

    #region 存档接口
    /// <summary>
    /// Array.Copy copies references for a class element type, so the saved array shares the live
    /// Afforest objects rather than holding snapshots of them.
    /// </summary>
    public void Save(ArchivesData_SO data_SO)
    {
        data_SO.afforestList = new Afforest[afforestList.Length];
        Array.Copy(afforestList, data_SO.afforestList, afforestList.Length);
    }
    /// <summary>
    /// Restores the saved cells and rebuilds one ground plane per cell, then hands each plane's
    /// renderers to its cell so textures and scales match the saved state. Map generation in Start
    /// is skipped on this path, and UpdateForest is scheduled through GameRoot's timer to rebuild
    /// the spans from the trees present at that point.
    /// </summary>
    public void Load(ArchivesData_SO data_SO)
    {
        Quaternion quaternion = Quaternion.Euler(90, 0, 0);
        GameObject ground = ResManager.LoadPrefab("Prefab/Map/GroundPlane");
        ground.GetComponent<MeshRenderer>().material = BattleManager.Cfg.grid;
        afforestList = new Afforest[data_SO.afforestList.Length];
        Array.Copy(data_SO.afforestList, afforestList, data_SO.afforestList.Length);

        // Steps by grid from -15, so the first plane maps to cell 0 (floor(-15/5 + 3) = 0) and
        // each next plane to the next cell; with MapSize 100 the last is x 110, cell 25.
        for (int i = -15; i < BattleManager.MapSize + 15; i += grid)
        {
            GameObject go = Instantiate(ground, new(i, 0.5f, 0), quaternion, BattleManager.Instance.groundRoot);
            go.name = "GroundPlane - " + WS2AFS(i);

            afforestList[WS2AFS(i)].Refresh(Tool.GetRendererGroup(go.transform));
        }
        // The template is destroyed once every plane has been instantiated from it.
        DestroyImmediate(ground);
        GameRoot.CreateTimer(UpdateForest, 0.1f, 1);
        BattleManager.LogicalTick += UpdateAfforest;
    }
    #endregion

    /// <summary>
    /// Registers for saving, loads textures and building prefabs, then either restores a save or
    /// generates a fresh map. Generation order matters: cells exist before plains and the town are
    /// set to desert, forest spans are final before trees and schools use them, and the tick is
    /// hooked near the end.
    /// </summary>
    private void Start()
    {
        Archives.list.Add(this);
        // Order must match AfforestType's integer values, since GetSprite indexes this array with
        // them.
        afforestSprite = new Sprite[]
        {
            ResManager.LoadSprite("Afforest/wreckage") ,
            ResManager.LoadSprite("Afforest/desert"),
            ResManager.LoadSprite("Afforest/grass"),
            ResManager.LoadSprite("Afforest/forest")
        };

        forestFarm = ResManager.LoadRes<ForestFarmBuild>("Prefab/Build/ForestFarm");
        nest = ResManager.LoadRes<NestBuild>("Prefab/Build/Nest");

        if (ArchivesData_SO.isLoad)
        {
            Load(ArchivesData_SO.playArchive);
            return;
        }

        // Sized to hold every cell the loop below creates: MapSize 100 gives 100/5 + 6 = 26 slots,
        // indices 0 to 25.
        afforestList = new Afforest[BattleManager.MapSize / grid + 6];
        Quaternion quaternion = Quaternion.Euler(90, 0, 0);
        GameObject ground = ResManager.LoadPrefab("Prefab/Map/GroundPlane");
        ground.GetComponent<MeshRenderer>().material = BattleManager.Cfg.grid;

        for (int i = -15; i < BattleManager.MapSize + 15; i += grid)
        {
            GameObject go = Instantiate(ground, new(i, 0.5f, 0), quaternion, BattleManager.Instance.groundRoot);
            go.name = "GroundPlane - " + WS2AFS(i);

            // New cells start with zero fronts and both types at the enum default, so they are
            // settled until Set changes them.
            afforestList[WS2AFS(i)] = new Afforest { renderers = Tool.GetRendererGroup(go.transform) };
        }
        DestroyImmediate(ground);

        List<GameObject> tree = ResManager.LoadObjects<GameObject>("Prefab/Build/Tree");
        // Two forest spans, one on each side of the town, with a 13-unit gap on each side.
        forest = new List<Vector2> { new(0, BattleManager.Cfg.townVect - 13), new(BattleManager.Cfg.townVect + 13, BattleManager.MapSize) };
        plain = new List<Vector2>();

        // Carves one 12-wide clearing next to the town on a random side. Example with townVect 100
        // and begin true: forest[0] (0, 87) shrinks to (0, 72) and plain (72, 84) is added.
        bool begin = Tool.Random(50);
        if (begin)
        {
            forest[0] = new(0, forest[0].y - 15);
            plain.Add(new(forest[0].y, BattleManager.Cfg.townVect - 16));
        }
        else
        {
            forest[1] = new(forest[1].x + 15, forest[1].y);
            plain.Add(new(BattleManager.Cfg.townVect + 16, forest[1].x));
        }

        // Random.Range with ints excludes its upper bound, so the clearing target runs from
        // gladeMin to gladeMax plus up to 2 extra as gameWeek grows.
        int num = UnityEngine.Random.Range(BattleManager.Cfg.gladeMin, BattleManager.Cfg.gladeMax + Mathf.Min(BattleManager.Instance.gameWeek / 2, 2) + 1);
        int fuse = 0;
        // Keeps cutting while fewer than num clearings exist and fewer than 30 tries have run, and
        // regardless of tries while any forest span is wider than 40.
        while ((fuse < 30 && plain.Count < num) ||
            forest.FindIndex(item => item.y - item.x > 40) != -1)
        {
            ++fuse;
            int i = UnityEngine.Random.Range(0, forest.Count);
            // When a span wider than 40 exists, the first such span is split ahead of the random
            // pick.
            int index = forest.FindIndex(item => item.y - item.x > 40);
            if (index != -1)
            {
                i = index;
            }
            // Example: span (0, 72) gives x 0.4 × 72 = 28.8 and y 0.6 × 72 = 43.2, so clearing
            // (28.8, 43.2), capped at 15 wide, and spans (0, 28.8) and (43.2, 72). Cuts under 5
            // wide are dropped and retried.
            float x = forest[i].x + UnityEngine.Random.Range(0.3f, 0.45f) * (forest[i].y - forest[i].x);
            float y = forest[i].x + UnityEngine.Random.Range(0.55f, 0.7f) * (forest[i].y - forest[i].x);
            Vector2 newVector = new(x, Mathf.Min(x + 15, y));
            if (newVector.y - newVector.x < 5)
            {
                continue;
            }
            newVector.x = Mathf.Round(newVector.x * 10) / 10f;
            newVector.y = Mathf.Round(newVector.y * 10) / 10f;
            forest.Insert(i + 1, new(newVector.y, forest[i].y));
            forest[i] = new(forest[i].x, newVector.x);
            if (i < plain.Count)
            {
                plain.Insert(i, newVector);
            }
            else
            {
                plain.Add(newVector);
            }
        }
        foreach (var item in forest)
        {
            // Trees are placed every 0.5 to 1 units along each span; UpdateForest later rebuilds
            // the spans from these trees.
            for (float x = item.x; x < item.y; x += UnityEngine.Random.Range(0.5f, 1f))
            {
                BattleManager.CreatBuilding(Tool.RandomTake(tree, true), x, 0, BattleManager.Instance.treeRoot, false);
            }
        }

        foreach (var item in plain)
        {
            // Each clearing gets one nest 20 to 80 percent of the way across, and every cell it
            // covers is raised toward desert with a 0.99 centre front, so the change completes
            // within a few ticks.
            BattleManager.CreatBuilding(nest.gameObject, item.x + (item.y - item.x) * UnityEngine.Random.Range(0.2f, 0.8f), -2, BattleManager.Instance.buildRoot, false);
            for (int i = WS2AFS(item.x); i < WS2AFS(item.y); i++)
            {
                Set(true, i, new Color(0, 0.99f, 0), AfforestType.Desert, false);
            }
        }

        #region 学校区刷新
        // Five cells centred on the town's cell, about 25 units, are raised toward desert the same
        // way.
        int townIndex = WS2AFS(BattleManager.Cfg.townVect) - 2;
        for (int i = townIndex; i <= townIndex + 4; i++)
        {
            Set(true, i, new Color(0, 0.99f, 0), AfforestType.Desert, false);
        }
        #endregion

        #region 传统方式
        List<GuideController.GuideInfo> guideInfos = new List<GuideController.GuideInfo>();

        // The first step is placed 15 units from the town, and its condition is met once some
        // TreeBuild has a non-null mark.
        guideInfos.Add(new(BattleManager.Cfg.townVect + (begin ? (15) : (-15)), new int[] { 0, 1 }, 
            null, 
            new int[] { 4 }, 
            new string[] { "长按进行交互\n标记铁架,让工人拆解" }, 
            () => BattleManager.Builds.Find(item => item is TreeBuild && item.mark != null), null));
        guideInfos.Add(new(BattleManager.Cfg.townVect, new int[] { 0, 1, 4 }, new string[] { null, null, "建设校区,驱逐凯撒,复兴阿拜多斯" }, new int[] { 0, 1 }, null, null, null));
        GuideController.SetGuide(guideInfos);
        #endregion

        #region 其他区域创建学校
        // X of each placed school, checked later so outposts keep their distance.
        List<float> allSchoolPosX = new();
        NestBuild nb = ResManager.LoadRes<NestBuild>("Prefab/Build/OtherScool_0");
        // Upper bound is villageMax, lowered by one once gameWeek reaches 3.
        int otherScoolNum = UnityEngine.Random.Range(BattleManager.Cfg.villageMin, BattleManager.Cfg.villageMax - Mathf.Min(BattleManager.Instance.gameWeek / 3, 1) + 1);
        List<Vector2> usableForest = new();
        foreach (var item in forest) //复制
        {
            usableForest.Add(item);
        }
        // Drops spans starting within 20 of the left edge or ending within 20 of MapSize.
        usableForest.RemoveAll(item => item.x < 20 || Mathf.Abs(item.y - BattleManager.MapSize) < 20); //去掉固定出生置顶的分校
        Debug.LogWarning("list的长度" + usableForest.Count);
        fuse = 0;
        for (int i = 0; i < otherScoolNum; i++) //如果第i个有效次数，大于这个值就break
        {
            if (fuse >= 30 || usableForest.Count == 0) break;
            fuse++;
            int elementNum = UnityEngine.Random.Range(0, usableForest.Count); //从elementNum刷一个作为分校区域
            // FindSpaceF searches around the span's centre within 70 percent of its width; a
            // result of 0 is treated as no space found.
            float schoolX = BattleManager.FindSpaceF(new((usableForest[elementNum].y + usableForest[elementNum].x) / 2, 0, 0), (usableForest[elementNum].y - usableForest[elementNum].x) * 0.7f, 8);

            if (schoolX != 0)
            {
                BattleManager.CreatBuilding(nb.gameObject, schoolX, 0, BattleManager.Instance.buildRoot, true); //创建对应分校
                Debug.LogWarning($"{i}: 在{usableForest[elementNum]}上的{schoolX}创建分校剩余可选项数量{usableForest.Count - 1}");

                usableForest.RemoveAt(elementNum); //如果创建成功，就把元素从数组中移除，如果创建失败则继续
                allSchoolPosX.Add(schoolX); //记录所有创建过的分校坐标
            }
            else
            {
                // Retries the same school slot; fuse still rises, so at most 30 attempts run in
                // total.
                i--; //如果等于0说明创建学校失败，那么就让学校在下次循环替换使用
            }

            // Stops when the spans left are no more than the schools still wanted. Example: 3
            // wanted and the first placed at i 0 with 2 spans left: 2 <= 3 - 0 - 1, so placement
            // ends with one school.
            if (usableForest.Count <= otherScoolNum - i - 1)
            {
                Debug.LogWarning("剩余树林不足以刷出学校");
                break;
            }
        }
        #endregion
        #region 创建哨站
        // Reuses otherScoolNum as the outpost count, EnemyBuildMin to EnemyBuildMax inclusive.
        otherScoolNum = UnityEngine.Random.Range(BattleManager.Cfg.EnemyBuildMin, BattleManager.Cfg.EnemyBuildMax + 1);
        // Spans are appended to what the school pass left, so an unused span can appear twice; the
        // removal after a placement drops every copy by matching start x.
        foreach (var item in forest) //复制
        {
            usableForest.Add(item);
        }
        Debug.LogWarning("又添加森林后list的长度" + usableForest.Count);
        usableForest.RemoveAll(item => item.x < 20 || Mathf.Abs(item.y - BattleManager.MapSize) < 20); //去掉两侧
        // Also drops spans with either end within 30 of the town.
        usableForest.RemoveAll(item => Mathf.Abs(item.x - BattleManager.TownVector) < 30 || Mathf.Abs(item.y - BattleManager.TownVector) < 30); //去掉两侧
        fuse = 0;
        for (int i = 0; i < otherScoolNum; i++) //如果第i个有效次数，大于这个值就break
        {
            if (fuse >= 30 || usableForest.Count == 0) break;
            Debug.LogWarning("剩余数组长度" + usableForest.Count);
            int elementNum = UnityEngine.Random.Range(0, usableForest.Count); //从elementNum刷一个作为分校区域
            fuse++;
            float schoolX = BattleManager.FindSpaceF(new((usableForest[elementNum].y + usableForest[elementNum].x) / 2, 0, 0), (usableForest[elementNum].y - usableForest[elementNum].x) * 0.9f, 6);
            // List<float>.Find returns 0 when no school matches, so == 0 means no school lies
            // closer than 10 - 0.2 × fuse; the allowed gap shrinks with each try, e.g. 9 units on
            // the fifth.
            if (schoolX != 0 && allSchoolPosX.Find(item => Mathf.Abs(schoolX - item) < 10 - 0.2f * fuse) == 0)
            {
                BattleManager.CreatBuilding(BattleManager.Cfg.enemySubBuild.gameObject, schoolX, 0, BattleManager.Instance.buildRoot, true); //创建对应哨站
                Debug.LogWarning($"{i}: 在{usableForest[elementNum]}上的{schoolX}创建哨站剩余可选项数量{usableForest.Count - 1}");
                var value = usableForest[elementNum];
                usableForest.RemoveAll(item => Mathf.Abs(item.x - value.x) < 1);
            }
            else
            {
                i--; //如果等于0说明创建学校失败，那么就让学校在下次循环替换使用
            }

            if (usableForest.Count <= otherScoolNum - i - 1)
            {
                Debug.LogWarning("剩余树林不足以刷出哨站");
                break;
            }
        }
        Debug.LogWarning("创建哨站共计循环次数" + fuse);
        // The main enemy building goes at one map end and a sub-building at the other, chosen by a
        // coin flip.
        bool dir = UnityEngine.Random.Range(0, 100) < 50;
        BattleManager.CreatBuilding(BattleManager.Cfg.enemyMainBuild.gameObject, dir ? 0 : BattleManager.Cfg.mapSize, 0, BattleManager.Instance.buildRoot, true);
        BattleManager.CreatBuilding(BattleManager.Cfg.enemySubBuild.gameObject, dir ? BattleManager.Cfg.mapSize : 0, 0, BattleManager.Instance.buildRoot, true);
        #endregion

        BattleManager.LogicalTick += UpdateAfforest;

        BattleManager.Instance.CreatMapBuild();
        Debug.LogWarning("全部结束后森林数量" + forest.Count);
    }
    /// <summary>
    /// Rebuilds forest and plain spans from TreeBuild positions, seeds desert in plain cells, keeps
    /// plains out of the town zone, and spawns nests and forest farms in settled desert. It runs
    /// after any cell finishes a step and once after a load.
    /// </summary>
    public void UpdateForest()
    {
        // begin -1 means no span is open; end holds the last tree of the current or previous span,
        // starting at the left map edge 0.
        float begin = -1;
        float end = 0;

        forest.Clear();
        plain.Clear();

        // Gaps are measured against the previous tree seen, so spans match the map only when
        // Builds lists trees by ascending x.
        foreach (BuildBase item in BattleManager.Builds)
        {
            if (item is TreeBuild)
            {
                if (begin == -1)
                {
                    // A gap over 2 before the first tree of a new span becomes a plain, trimmed by
                    // half a tree width at each side.
                    if (Mathf.Abs(item.Pos.x - end) > 2)
                    {
                        plain.Add(new(Mathf.Round((end + item.width / 2) * 10) / 10f, Mathf.Round((item.Pos.x - item.width / 2) * 10) / 10f));
                    }
                    begin = item.Pos.x;
                    end = item.Pos.x;
                }
                else if (Mathf.Abs(item.Pos.x - end) > 3)
                {
                    // A gap over 3 ends the open span, which is kept only if longer than 2. The
                    // tree that ends it does not start the next span; the following tree does,
                    // measuring its gap from this span's end.
                    if (Mathf.Abs(begin - end) > 2)
                    {
                        forest.Add(new(Mathf.Round((begin - item.width / 2) * 10) / 10f, Mathf.Round((end + item.width / 2) * 10) / 10f));
                    }
                    begin = -1;
                }
                else
                {
                    end = item.Pos.x;
                }
            }
        }

        // A span still open at the last tree is closed here without the half-width padding.
        if (begin != -1 && Mathf.Abs(begin - end) > 2)
        {
            forest.Add(new(Mathf.Round(begin * 10) / 10f, Mathf.Round(end * 10) / 10f));
        }

        if (forest.Count > 0 && plain.Count > 0 && forest[^1].y < BattleManager.MapSize && plain[^1].y < BattleManager.MapSize)
            plain.Add(new(forest[^1].y, BattleManager.MapSize));

        if (forest.Count > 0 && plain.Count > 0 && plain[^1].y < BattleManager.MapSize && forest[^1].y < BattleManager.MapSize)
            forest.Add(new(plain[^1].y, BattleManager.MapSize));

        foreach (var item in plain)
        {
            for (int i = WS2AFS(item.x); i < WS2AFS(item.y); i++)
            {
                // Only Wreckage cells with no progress are seeded; the 0.01 fronts start on the
                // side facing an existing desert neighbour, so desert spreads in from there.
                if (Get(i, out var pro) == AfforestType.Wreckage && pro == 0)
                {
                    Set(true, i, new Color(Get(i - 1) == AfforestType.Desert ? 0.01f : 0, 0, Get(i + 1) == AfforestType.Desert ? 0.01f : 0), AfforestType.Desert, false);
                }
            }
        }

        for (int i = 0; i < plain.Count; i++)
        {
            // Keeps plains clear of town ± 16. A plain spanning the whole zone is split into a
            // left part ending at town - 12 and a right part from town + 16; parts shorter than 3
            // are dropped.
            if (plain[i].x < BattleManager.Cfg.townVect - 16 && plain[i].y > BattleManager.Cfg.townVect + 16)//学校区刷新
            {
                plain.Insert(i + 1, new(BattleManager.Cfg.townVect + 16, plain[i].y));
                if (plain[i + 1].y - plain[i + 1].x < 3f)//肯定不会小于3,除非玩家自虐方式放火
                    plain.RemoveAt(i + 1);

                plain[i] = new(plain[i].x, BattleManager.Cfg.townVect - 12);
                if (plain[i].y - plain[i].x < 3f)
                    plain.RemoveAt(i);
                break;
            }
            else if (plain[i].y > BattleManager.Cfg.townVect - 16 && plain[i].y < BattleManager.Cfg.townVect + 16)
            {
                // A plain ending inside the zone is cut back to the zone's left edge, and one
                // lying wholly inside ends up with negative length and is removed; i-- keeps the
                // loop on the next item after a removal.
                plain[i] = new(plain[i].x, BattleManager.Cfg.townVect - 16);
                if (plain[i].y - plain[i].x < 3f)
                    plain.RemoveAt(i--);
            }
            else if (plain[i].x > BattleManager.Cfg.townVect - 16 && plain[i].x < BattleManager.Cfg.townVect + 16)
            {
                plain[i] = new(BattleManager.Cfg.townVect + 16, plain[i].y);
                if (plain[i].y - plain[i].x < 3f)
                    plain.RemoveAt(i--);
            }
        }

        foreach (var item in plain)
        {
            for (int i = WS2AFS(item.x); i < WS2AFS(item.y); i++)
            {
                float posX = AFS2WS(i), pro;

                // A nest is added near the cell centre (AFS2WS, ±2) when the cell is settled
                // desert and no nest stands within 10.
                if (Get(i, out pro) == AfforestType.Desert && pro == 0 && nest && BattleManager.Builds.Find(item => item is NestBuild && Tool.LogicDis(posX, item.Pos) < 10) == null)
                {
                    BattleManager.CreatBuilding(nest.gameObject, posX + UnityEngine.Random.Range(-2f, 2f), 0, BattleManager.Instance.buildRoot, false);
                }
                // A forest farm needs settled desert with desert on both sides, no school within
                // 8, no farm within 12.5 and a safe position, then FindSpaceF within 5 of the cell
                // centre.
                if (Get(i, out pro) == AfforestType.Desert && Get(i - 1) == AfforestType.Desert && Get(i + 1) == AfforestType.Desert && pro == 0 && forestFarm && !BattleManager.Builds.Find(item => (item is SchoolBuild && Tool.LogicDis(posX, item.Pos) < 8) || (item is ForestFarmBuild && Tool.LogicDis(posX, item.Pos) < 12.5f)) && BattleManager.IsSafetyZone(posX))
                {
                    float rand = BattleManager.FindSpaceF(new(posX, 0, 0), 5, 8);
                    if (rand != 0)
                        BattleManager.CreatBuilding(forestFarm.gameObject, rand, 0, BattleManager.Instance.buildRoot, true);
                }
            }
        }
    }

    Sprite GetSprite(AfforestType type) => afforestSprite[(int)type];
    /// <summary>
    /// World-x overload: maps x to its cell, e.g. x 12 → floor(12/5 + 3) = 5.
    /// </summary>
    public void Set(bool isImprove, float posX, Color value, AfforestType targetType, bool isSource = true) => Set(isImprove, WS2AFS(posX), value, targetType, isSource);
    /// <summary>
    /// Compares (Type &gt;= TargetType) with isImprove: an improve call proceeds only when Type
    /// &gt;= TargetType, and a worsening call only when Type &lt; TargetType; any other case runs
    /// the else branch.
    /// </summary>
    public void Set(bool isImprove, int index, Color value, AfforestType maxType, bool isSource)
    {
        if (afforestList[index].Type >= afforestList[index].TargetType == isImprove)
        {
            // Stops when the cell already sits at maxType, or when the target is already at or
            // past maxType in the requested direction.
            if (afforestList[index].Type == afforestList[index].TargetType && afforestList[index].Type == maxType)
            {
                return;
            }
            if (isImprove && afforestList[index].TargetType >= maxType)
            {
                return; //强制改良功能
            }
            if (!isImprove && afforestList[index].TargetType <= maxType)
            {
                return; //强制灾难功能
            }


            // Colour channels feed the fronts: r left, g middle, b right. Example: Set(true, i,
            // (0, 0.99, 0), Desert, false) on a settled cell below Desert gives middle 0.99, then
            // TargetType++ runs the setter's Add and middle becomes 0.992.
            afforestList[index].left += value.r;
            afforestList[index].middle += value.g;
            afforestList[index].right += value.b;
            afforestList[index].source |= isSource;
            if (isImprove) afforestList[index].TargetType++;
            else afforestList[index].TargetType--;
        }
        else
        {
            // Each front named by a positive channel loses 1, clamped at 0, and the cell stops
            // being a source.
            afforestList[index].left = Mathf.Max(afforestList[index].left - (value.r > 0 ? 1 : 0), 0);
            afforestList[index].middle = Mathf.Max(afforestList[index].middle - (value.g > 0 ? 1 : 0), 0);
            afforestList[index].right = Mathf.Max(afforestList[index].right - (value.b > 0 ? 1 : 0), 0);
            afforestList[index].source = false;
        }
    }
    public AfforestType Get(float posX) => Get(WS2AFS(posX));
    /// <summary>
    /// Works inside one cell: progress is the position across it from 0 to 1, e.g. x 7.5 → 4.5 →
    /// cell 4, progress 0.5. It reports Type - 1 for points between the left and right fronts and
    /// within middle/2 of the centre, otherwise Type; value adds up how far progress passes each
    /// front.
    /// </summary>
    public AfforestType Get(float posX, out float value)
    {
        float progress = WS2AFSF(posX);
        int len = Mathf.FloorToInt(progress);
        progress -= len;
        value = (Mathf.Max(progress - afforestList[len].left, 0) + Mathf.Max(progress - 0.5f * Mathf.Abs(0.5f - afforestList[len].left), 0) + Mathf.Max(progress - (1 - afforestList[len].right), 0));
        if (progress >= afforestList[len].left && progress <= 1 - afforestList[len].right && Mathf.Abs(0.5f - progress) <= afforestList[len].middle * 0.5f) return afforestList[len].Type - 1;
        return afforestList[len].Type;
    }
    /// <summary>
    /// Share of cells in view that are green: cells at Grass or above count 1, and cells heading to
    /// Grass count their front sum. The right edge mirrors leftVector around the camera x. Example:
    /// left 0, camera x 25 → right 50, cells 3 to 12; 4 grass cells and one at 0.5 give 0.45.
    /// </summary>
    public static float CameraAfforestScale()
    {
        if (Instance.afforestList == null) return 0;
        if (CameraManager.Instance.leftVector == 0) return 0;

        float startX = CameraManager.Instance.leftVector;
        float rightX = 2 * CameraManager.Instance.transform.position.x - startX;
        float green = 0;
        for (int i = WS2AFS(startX); i < WS2AFS(rightX); i++)
        {
            if (Instance.afforestList[i].Type >= AfforestType.Grass)
            {
                green++;
            }
            else if (Instance.afforestList[i].TargetType == AfforestType.Grass)
            {
                green += Instance.afforestList[i].Value;
            }
        }
        return green / (WS2AFS(rightX) - WS2AFS(startX) + 0f);
    }
    public AfforestType Get(int index, out float value)
    {
        // Value is the cell's front sum, 0 when settled.
        value = afforestList[index].Value;
        return afforestList[index].Type;
    }
    public AfforestType Get(int index) => afforestList[index].Type;

    /// <summary>
    /// The +3 shifts x -15 to cell 0. AFS2WS returns a cell's centre: cell 3 covers x 0 to 5 and
    /// maps back to 2.5.
    /// </summary>
    static int WS2AFS(float x) => Mathf.FloorToInt(x / grid + 3);
    static float WS2AFSF(float x) => x / grid + 3;
    float AFS2WS(int x) => x * grid - 12.5f;

    /// <summary>
    /// Each tick advances every changing cell (front sum between 0 and 1). A cell reaching 1 takes
    /// one stage step; if it was a source it hands the change to both neighbours, capped at its new
    /// target and seeding the edge that faces it. Neighbours are set with isSource false, so a
    /// source reaches only the cells next to it.
    /// </summary>
    void UpdateAfforest()
    {
        // Counts cells not settled at Grass or above; under 10 percent of all cells ends the game
        // in Paradise, e.g. with 26 cells at most 2 may remain.
        int value = afforestList.Length;
        bool update = false;
        for (int i = 0; i < afforestList.Length; i++)
        {
            if (afforestList[i].Value > 0 && afforestList[i].Value < 1)
            {
                if (afforestList[i].Add() >= 1)
                {
                    update = true;
                    bool down = afforestList[i].Complete();
                    if (afforestList[i].source)
                    {
                        // Keeps the right neighbour within the cell at MapSize; the left check
                        // keeps i - 1 in range.
                        if (i < WS2AFS(BattleManager.MapSize))
                        {
                            // down is Complete's result and is passed as isImprove.
                            Set(down, i + 1, new Color(0.01f, 0, 0), afforestList[i].TargetType, false);
                        }
                        if (i > 0)
                        {
                            Set(down, i - 1, new Color(0, 0, 0.01f), afforestList[i].TargetType, false);
                        }
                    }
                    afforestList[i].source = false;
                }
            }
            else if (afforestList[i].Type >= AfforestType.Grass)
            {
                value--;
            }
        }

        if (update)
        {
            UpdateForest();
        }
        if (value < afforestList.Length * 0.1f) EndWnd.Finish(GameEnd.Paradise);
    }
    /// <summary>
    /// Fraction of all cells settled exactly at Grass; cells above Grass or still changing are not
    /// counted. Example: 13 of 26 gives 0.5.
    /// </summary>
    public static float Degree()
    {
        int num = 0;
        for (int i = 0; i < Instance.afforestList.Length; i++)
        {
            if (Instance.afforestList[i].Value == 0 && Instance.afforestList[i].Type == AfforestType.Grass)
            {
                num++;
            }
        }
        return num / (Instance.afforestList.Length + 0f);
    }
    /// <summary>
    /// Editor-only view: spans as boxes (plains green, forests red), barracks as blue spheres, and
    /// nests red for the enemy and green otherwise.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        foreach (var item in plain)
        {
            Gizmos.DrawWireCube(new((item.y + item.x) * 0.5f, 1.5f, 5), new(item.y - item.x, 10, 10));
        }
        Gizmos.color = Color.red;
        foreach (var item in forest)
        {
            Gizmos.DrawWireCube(new((item.y + item.x) * 0.5f, 1.5f, 5), new(item.y - item.x, 10, 10));
        }
        Gizmos.color = Color.blue;
        foreach (var item in BattleManager.BarrackBuilds)
        {
            Gizmos.DrawWireSphere(item.Pos, 2.0f);
        }
        foreach (var item in BattleManager.Builds)
        {
            if (item is NestBuild)
            {
                if(item.belong == (int)PlayerType.Enemy)
                {
                    Gizmos.color = Color.red;
                    Gizmos.DrawWireSphere(item.Pos, 2.0f);
                }
                else 
                {
                    Gizmos.color = Color.green;
                    Gizmos.DrawWireSphere(item.Pos, 2.0f);
                    
                }
            }
        }
    }
}
